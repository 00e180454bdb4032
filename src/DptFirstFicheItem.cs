/*
 * Declares the style keys for a first tile in the departmental template, and the tile component
 * that applies them. Init sets the name, background colour, icon and background image from the
 * style. Resize picks one of five image-and-text layouts from the target size and animates them
 * together. It then fits the background image to its wrapper, or makes it transparent when there
 * is no texture. Init must run first, because Resize uses the wrapper and the RawImage that Init
 * caches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each instance describes one named style key, with its value type and description, tied to the
/// "DptFirstFicheItem" class in the departmental template.
/// </summary>
public class DptFirstFicheItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptFirstFicheItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptFirstFicheItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    public static DptFirstFicheItemStyle bgColor = new DptFirstFicheItemStyle("DptFirstFicheItem_backColor", InfosType.Color, "Couleur de fond de tuile");
    public static DptFirstFicheItemStyle bgImage = new DptFirstFicheItemStyle("DptFirstFicheItem_backImage", InfosType.Image, "Image de fond en supperposition de la couleur de fond, elle sera retailler pour remplir complétement le bloc en conservant le ratio");
    public static DptFirstFicheItemStyle icon = new DptFirstFicheItemStyle("DptFirstFicheItem_icon", InfosType.Image, "(85x85) Icone affichée dans la tuile");
}

/// <summary>
/// Uses DptMenuListItemData as its data description, the same one DptMenuListItem uses.
/// </summary>
public class DptFirstFicheItem : MonoBehaviour, IMenu<DptFirstFicheItemStyle, DptMenuListItemData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);

        RectTr.Find("Text").GetComponent<Text>().text = CurrentData.Name;
        GetComponent<Image>().color = pStyle.GetColor(DptFirstFicheItemStyle.bgColor);
        transform.Find("Image").GetComponent<Image>().sprite = pStyle.GetSprite(DptFirstFicheItemStyle.icon);
        // The wrapper and its child RawImage are cached here because Resize fits or hides the
        // background after animating.
        bgWrapper = RectTr.Find("RawImageWrapper") as RectTransform;
        background = bgWrapper.GetComponentInChildren<RawImage>();
        background.texture = pStyle.GetTexture2D(DptFirstFicheItemStyle.bgImage);
        Style.ApplyOnText("FirstItem", transform.Find("Text").GetComponent<Text>());
    }

    public IEnumerator OnOpen()
    {
        yield break;
    }

    public IEnumerator OnClose()
    {
        try
        {
            Destroy(gameObject);
        }
        catch
        { }
        yield break;
    }
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
    /// <summary>
    /// Both are null until Init runs, and Resize dereferences them.
    /// </summary>
    private RawImage background;
    private RectTransform bgWrapper;

    /// <summary>
    /// Branches are tested in order, and any size that matches none keeps the default: a 170 icon
    /// at (0,33) with the text below it. With ScreenScale 1, a 410×350 target gives a 60 icon at
    /// (0,30) and 400×85 text at (0,-60). A 266×350 target gives narrower 200×100 text at (0,-80).
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        

        // The Vector3 values are converted implicitly to Vector2, so z is dropped.
        Vector2 imgDefaultSize = new Vector3(170,170) * DepartementalMenuManager.ScreenScale;
        Vector2 imgDefaultPosition = new Vector3(0, 33) * DepartementalMenuManager.ScreenScale;
        Vector2 textDefaultSize = new Vector3(170, 68) * DepartementalMenuManager.ScreenScale;
        Vector2 textDefaultPosition = new Vector3(0, -100) * DepartementalMenuManager.ScreenScale;


        // Height alone decides this branch. Any width with height 134 scaled gives a row: an 85
        // icon at -70 on the left and text at +53 to its right.
        if(targetSize.y== 134 * DepartementalMenuManager.ScreenScale)
        {
            imgDefaultSize = new Vector3(85, 85) * DepartementalMenuManager.ScreenScale;
            imgDefaultPosition = new Vector3(-70, 0) * DepartementalMenuManager.ScreenScale;
            textDefaultSize = new Vector3(150, 85) * DepartementalMenuManager.ScreenScale;
            textDefaultPosition = new Vector3(53, 0) * DepartementalMenuManager.ScreenScale;
        }
        else if (targetSize.x == 410 * DepartementalMenuManager.ScreenScale && targetSize.y == 350 * DepartementalMenuManager.ScreenScale)
        {
            imgDefaultSize = new Vector3(60, 60) * DepartementalMenuManager.ScreenScale;
            imgDefaultPosition = new Vector3(0, 30) * DepartementalMenuManager.ScreenScale;
            textDefaultSize = new Vector3(400, 85) * DepartementalMenuManager.ScreenScale;
            textDefaultPosition = new Vector3(0, -60) * DepartementalMenuManager.ScreenScale;
        }
        else if (targetSize.x == 266 * DepartementalMenuManager.ScreenScale && targetSize.y == 350 * DepartementalMenuManager.ScreenScale)
        {
            imgDefaultSize = new Vector3(60, 60) * DepartementalMenuManager.ScreenScale;
            imgDefaultPosition = new Vector3(0, 30) * DepartementalMenuManager.ScreenScale;
            textDefaultSize = new Vector3(200, 100) * DepartementalMenuManager.ScreenScale;
            textDefaultPosition = new Vector3(0, -80) * DepartementalMenuManager.ScreenScale;       
        }
        else if (targetSize.x == 420 * DepartementalMenuManager.ScreenScale && targetSize.y == 240 * DepartementalMenuManager.ScreenScale)
        {
            imgDefaultSize = new Vector3(60, 60) * DepartementalMenuManager.ScreenScale;
            imgDefaultPosition = new Vector3(0, 30) * DepartementalMenuManager.ScreenScale;
            textDefaultSize = new Vector3(400, 85) * DepartementalMenuManager.ScreenScale;
            textDefaultPosition = new Vector3(0, -50) * DepartementalMenuManager.ScreenScale;
            // Only this layout zeroes the wrapper's offsets so it fills its anchors; the other
            // layouts leave the offsets as they were.
            bgWrapper.offsetMax = bgWrapper.offsetMin = Vector2.zero;
        }


        RectTransform image = transform.Find("Image").GetComponent<RectTransform>();
        RectTransform text = transform.Find("Text").GetComponent<RectTransform>();


        

        UIAnim_Group lGroup = new UIAnim_Group();
        lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, image, imgDefaultSize, InterpolationType.Lerp, 0, true, true));
        lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, image, imgDefaultPosition, InterpolationType.Lerp));
        lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, text, textDefaultSize, InterpolationType.Lerp, 0, true, true));
        lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, text, textDefaultPosition, InterpolationType.Lerp));

        // Fitting waits for the animations to finish, so it measures the wrapper's final rect.
        yield return lGroup.DoAnimation();
        if (background.texture != null)
        {
            Utils.FitRectTr(background, bgWrapper);
        }
        else
        {
            // With no texture, the RawImage is made fully transparent; otherwise it would draw its
            // colour as a plain rectangle.
            background.color = new Color(0, 0, 0, 0);
        }
        

    }
}
