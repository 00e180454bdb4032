/*
 * Builds a full-screen popup showing a QR code for a URL, with a title, a localized description
 * and an icon picked by link type. DptQRPopupStyle declares the style keys the popup reads: images
 * and colours for the phone, the close button, the icon background, the QR code, and one icon per
 * type. Each key is registered as a popup style of the Departemental template. CreatePopup
 * instantiates the prefab on the main canvas, calls Init to apply style and content, then fades it
 * in; the close button destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DptQRPopupStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Ties these keys to the DptQRPopup class.
    /// </summary>
    public override string GetRefClassName()
    {
        return "DptQRPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }

    public DptQRPopupStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    { }

    /// <summary>
    /// Each key pairs a style entry name with its value type; the description also gives the
    /// expected image size in pixels where one applies.
    /// </summary>
    public static DptQRPopupStyle bgColor = new DptQRPopupStyle("DptQRPopup_bgIconColor", InfosType.Color, "Couleur de fond d'icone");
    public static DptQRPopupStyle bgIcon = new DptQRPopupStyle("DptQRPopup_bgIcon", InfosType.Image, "(380x301) Image de fond de l'icone");
    public static DptQRPopupStyle phoneImage = new DptQRPopupStyle("DptQRPopup_phoneImage", InfosType.Image, "(380x301) Image du téléphone");
    public static DptQRPopupStyle closeIcon = new DptQRPopupStyle("DptQRPopup_closeIcon", InfosType.Image, "(150x34) Fond du bouton close");
    public static DptQRPopupStyle closeColor = new DptQRPopupStyle("DptQRPopup_closeColor", InfosType.Color, "Couleur du close");

    public static DptQRPopupStyle qrFront = new DptQRPopupStyle("DptQRPopup_qrFront", InfosType.Color, "Couleur fonrt du qrcode");
    public static DptQRPopupStyle qrBack = new DptQRPopupStyle("DptQRPopup_qrBack", InfosType.Color, "Couleur back du qrcode");

    public static DptQRPopupStyle pdfIcon = new DptQRPopupStyle("DptQRPopup_pdfIcon", InfosType.Image, "(80x80) Icone quand le type est pdf");
    public static DptQRPopupStyle gpxIcon = new DptQRPopupStyle("DptQRPopup_gpxIcon", InfosType.Image, "(80x80) Icone quand le type est gpx");
    public static DptQRPopupStyle webIcon = new DptQRPopupStyle("DptQRPopup_webIcon", InfosType.Image, "(80x80) Icone quand le type est web");
    public static DptQRPopupStyle destinationIcon = new DptQRPopupStyle("DptQRPopup_destinationIcon", InfosType.Image, "(80x80) Icone quand le type est destination");
}

public class DptQRPopup : MonoBehaviour
{
    public enum QRPopupType
    {
        pdf, gpx, destination, web
    }

    public static DptQRPopup CreatePopup(QRPopupType type, string title, string qrURL, Style lStyle = null)
    {
        GameObject lPopup = GameObject.Instantiate(Resources.Load<GameObject>("DptQRPopup"));
        DptQRPopup d = lPopup.GetComponent<DptQRPopup>();
        RectTransform lrt = (RectTransform)lPopup.transform;
        lrt.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // Being the last sibling draws it above the rest of the canvas, and zero offsets make it
        // fill its anchors.
        lrt.SetAsLastSibling();
        lrt.offsetMax = Vector2.zero;
        lrt.offsetMin = Vector2.zero;

        d.Init(type, title, qrURL, lStyle);

        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(.3f, lrt, 1);
        // The fade runs as a coroutine on the popup itself, so it stops if the popup is destroyed
        // first.
        d.StartCoroutine(lAnim.DoAnimation());

        return d;
    }

    private void Init(QRPopupType type, string title, string qrURL, Style lStyle = null)
    {
        // When no style is passed, the one named "DptQRCode" is used.
        if(lStyle == null)
        {
            lStyle = Style.GetStyle("DptQRCode");
        }

        transform.Find("PhoneImage").GetComponent<Image>().sprite = lStyle.GetSprite(DptQRPopupStyle.phoneImage);
        transform.Find("Close").GetComponent<Image>().sprite = lStyle.GetSprite(DptQRPopupStyle.closeIcon);
        transform.Find("Close").GetComponent<Image>().color = lStyle.GetColor(DptQRPopupStyle.closeColor);
        transform.Find("IconBg").GetComponent<Image>().sprite = lStyle.GetSprite(DptQRPopupStyle.bgIcon);
        transform.Find("IconBg").GetComponent<Image>().color = lStyle.GetColor(DptQRPopupStyle.bgColor);
        Color lfront = lStyle.GetColor(DptQRPopupStyle.qrFront);
        Color lBack = lStyle.GetColor(DptQRPopupStyle.qrBack);
        // The QR sprite is generated from qrURL with the back colour passed first and the front
        // colour second.
        transform.Find("QRCode").GetComponent<Image>().sprite = Utils.StringToQRCode(qrURL, lBack, lfront, 87);

        Sprite lSprite;
        string description;

        // destination and any value not listed fall to the default branch.
        switch (type)
        {
            case QRPopupType.gpx:
                lSprite = lStyle.GetSprite(DptQRPopupStyle.gpxIcon);
                description = LanguageManager.GetValue("DptQRCodePopup_GPX");
                break;
            case QRPopupType.pdf:
                lSprite = lStyle.GetSprite(DptQRPopupStyle.pdfIcon);
                description = LanguageManager.GetValue("DptQRCodePopup_PDF");
                break;
            case QRPopupType.web:
                lSprite = lStyle.GetSprite(DptQRPopupStyle.webIcon);
                description = LanguageManager.GetValue("DptQRCodePopup_Web");
                break;
            default:
                lSprite = lStyle.GetSprite(DptQRPopupStyle.destinationIcon);
                description = LanguageManager.GetValue("DptQRCodePopup_Destination");
                break;
        }

        transform.Find("IconBg/Icon").GetComponent<Image>().sprite = lSprite;
        transform.Find("Title").GetComponent<Text>().text = title;
        transform.Find("Description").GetComponent<Text>().text = description;

        // Destroys the whole popup object, not just the button.
        transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => {
            Destroy(gameObject);
        });
    }
}
