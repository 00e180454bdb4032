/*
 * Fills a two-column service information panel from a prefab: contact lines in the first column,
 * and language flags and payment methods in the second. SetInfos must be the first call, because
 * it looks up all child references by path. It then fills each block and hides blocks or whole
 * columns that have no content. SetColor uses the references bound by SetInfos, so it must come
 * after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Immutable contact data in which each field may be null or empty. IsEmpty is true only when all
/// four fields are null or empty.
/// </summary>
public struct ContactInfos
{
    public readonly string Address;
    public readonly string Mail;
    public readonly string Web;
    public readonly string Phone;

    public ContactInfos(string pAddress, string pMail, string pWeb, string pPhone)
    {
        Address = pAddress;
        Mail = pMail;
        Web = pWeb;
        Phone = pPhone;
    }

    public bool IsEmpty()
    {
        return
            string.IsNullOrEmpty(Address) &&
            string.IsNullOrEmpty(Mail) &&
            string.IsNullOrEmpty(Web) &&
            string.IsNullOrEmpty(Phone);
    }
}

public class InfosServiceBloc : MonoBehaviour
{
    private const string cInfosServiceBlocPrefab = "InfosServiceBloc";

    private RectTransform mColonne1;
    private RectTransform mColonne2;

    private RectTransform mContactBloc;
    private RectTransform mLanguagesBloc;
    private RectTransform mPaymentBloc;

    private Text mAddressTxt;
    private Text mMailTxt;
    private Text mWebTxt;
    private Text mPhoneTxt;

    private RectTransform mLanguagesEntries;
    private RectTransform mPaymentsEntries;

    public static InfosServiceBloc CreateBloc()
    {
        return Utils.CreateObjectWithComponent<InfosServiceBloc>(cInfosServiceBlocPrefab);
    }

    /// <summary>
    /// Every path must exist in the prefab. Transform.Find returns null for a missing child, and
    /// the chained GetComponent call then throws. Each icon goes to the first Image found on the
    /// line object or below it.
    /// </summary>
    private void FindAndLinkObjects(Style pStyle)
    {
        mColonne1 = transform.Find("Colonne1").GetComponent<RectTransform>();
        mColonne2 = transform.Find("Colonne2").GetComponent<RectTransform>();

        mContactBloc = transform.Find("Colonne1/ContactBloc").GetComponent<RectTransform>();
        mLanguagesBloc = transform.Find("Colonne2/LanguesBloc").GetComponent<RectTransform>();
        mPaymentBloc = transform.Find("Colonne2/PaymentsBloc").GetComponent<RectTransform>();

        mLanguagesEntries = mLanguagesBloc.Find("LanguesEntries").GetComponent<RectTransform>();
        mPaymentsEntries = mPaymentBloc.Find("PaymentsEntries").GetComponent<RectTransform>();

        mAddressTxt = mContactBloc.Find("AddressLine/Text").GetComponent<Text>();
        mMailTxt = mContactBloc.Find("MailLine/Text").GetComponent<Text>();
        mWebTxt = mContactBloc.Find("WebLine/Text").GetComponent<Text>();
        mPhoneTxt = mContactBloc.Find("PhoneLine/Text").GetComponent<Text>();

        mAddressTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.address);
        mMailTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.mail);
        mWebTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.web);
        mPhoneTxt.transform.parent.GetComponentInChildren<Image>().sprite = pStyle.GetSprite(FicheServiceBaseStyle.phone);
    }

    /// <summary>
    /// pLanguages and pPayments must be non-null, since their Count is read. For example, with no
    /// contact, languages ["Anglais"] and no payments, column 1 is hidden and the payment block is
    /// hidden, so column 2 shows only languages.
    /// </summary>
    public void SetInfos(ContactInfos pInfos, List<string> pLanguages, List<string> pPayments, Style pStyle, string contactStyleText, string titleBloc)
    {
        FindAndLinkObjects(pStyle);
        // Titles are set from the language keys before SetTitlesTextStyle styles them.
        UpdateLanguage();

        SetContact(pInfos, contactStyleText);
        SetLanguages(pLanguages);
        SetPayment(pPayments, contactStyleText);

        bool lIsContactNotEmpty = !pInfos.IsEmpty();
        bool lIsLanguagesNotEmpty = pLanguages.Count > 0;
        bool lIsPaymentNotEmpty = pPayments.Count > 0;

        SetTitlesTextStyle(titleBloc);

        // With no contact but both lists filled, the languages block moves into column 1 in place
        // of the contact block, so both columns stay in use.
        if(!lIsContactNotEmpty && lIsLanguagesNotEmpty && lIsPaymentNotEmpty)
        {
            mLanguagesBloc.SetParent(mColonne1);
            mContactBloc.gameObject.SetActive(false);
        }
        else if(!lIsContactNotEmpty)
        {
            mColonne1.gameObject.SetActive(false);
        }

        if(!lIsLanguagesNotEmpty)
        {
            mLanguagesBloc.gameObject.SetActive(false);
        }

        if(!lIsPaymentNotEmpty)
        {
            mPaymentBloc.gameObject.SetActive(false);
        }

        if(!lIsLanguagesNotEmpty && !lIsPaymentNotEmpty)
        {
            mColonne2.gameObject.SetActive(false);
        }
    }

    private void SetContact(ContactInfos pInfos, string textStyle)
    {
        SetContactElement(mAddressTxt, pInfos.Address, textStyle);
        SetContactElement(mMailTxt, pInfos.Mail, textStyle);
        SetContactElement(mWebTxt, pInfos.Web, textStyle);
        SetContactElement(mPhoneTxt, pInfos.Phone, textStyle);
    }

    private void SetContactElement(Text pText, string pValue, string textStyle)
    {
        // The whole line, icon included, is hidden when the value is null or empty; the text is
        // assigned either way.
        pText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(pValue));
        pText.text = pValue;
        Style.ApplyOnText(textStyle, pText);
    }

    /// <summary>
    /// Charge les langues selon la liste fournie.
    /// </summary>
    /// <param name="pLanguages">Liste de langues à afficher.</param>
    private void SetLanguages(List<string> pLanguages)
    {
        // Détruits les éléments ajoutés d'origine...
        foreach (Transform lLanguage in mLanguagesEntries)
        {
            // Destroy takes effect at the end of the frame, so the old children still exist while
            // the new ones are appended after them.
            Destroy(lLanguage.gameObject);
        }

        // Crée les semblables dans le bloc des langues...
        foreach (string lLanguage in pLanguages)
        {
            // Nom du fichier en minuscules et sans accents...
            string lFileName = lLanguage.Replace('ç', 'c').Replace('é', 'e').ToLower();
            // Récupère le fichier...
            Sprite lSprite = TexturesUtils.SpriteFromFile(MediaManager.GetInstance().GetFile("langue_" + lFileName + ".png"));

            // Ajoute l'objet dans la liste...
            GameObject lObj = new GameObject(lFileName);
            // Only ç and é are replaced before lowercasing. "Français" becomes "francais" and
            // loads "langue_francais.png", the name the flag entries in InfosServiceStyle use.
            lObj.AddComponent<Image>().sprite = lSprite;
            // Passing false keeps the new object's local values, so the flag is laid out by the
            // entries container rather than keeping a world position.
            lObj.transform.SetParent(mLanguagesEntries, false);
        }
    }

    /// <summary>
    /// Unlike the language entries, existing payment entries are not cleared first, so each call
    /// adds its lines after any already there.
    /// </summary>
    private void SetPayment(List<string> pPayments, string textStyle)
    {
        foreach (string lPayment in pPayments)
        {
            GameObject lObj = new GameObject("payment");
            lObj.transform.SetParent(mPaymentsEntries, false);
            Text lText = lObj.AddComponent<Text>();
            lText.text = "● " + lPayment;
            lText.fontSize = 14;
            lText.font = Resources.Load<Font>("Fonts/Roboto-Light");
            // The style is applied after the default size and font, so any value it sets takes
            // precedence.
            Style.ApplyOnText(textStyle, lText);
        }
    }
    /// <summary>
    /// Tints the backgrounds of the three blocks. It needs the references bound by SetInfos.
    /// </summary>
    public void SetColor(Color pColor)
    {
        mContactBloc.GetComponent<Image>().color = pColor;
        mLanguagesBloc.GetComponent<Image>().color = pColor;
        mPaymentBloc.GetComponent<Image>().color = pColor;
    }

    private void SetTitlesTextStyle(string titleBloc)
    {
        Style.ApplyOnText(titleBloc, mContactBloc.Find("ContactTitle").GetComponentInChildren<Text>());
        Style.ApplyOnText(titleBloc, mLanguagesBloc.Find("LanguesTitle").GetComponentInChildren<Text>());
        Style.ApplyOnText(titleBloc, mPaymentBloc.Find("PaymentsTitle").GetComponentInChildren<Text>());
    }

    /// <summary>
    /// Uses full paths from the root instead of the cached fields, so it does not depend on
    /// FindAndLinkObjects.
    /// </summary>
    private void UpdateLanguage()
    {
        transform.Find("Colonne1/ContactBloc/ContactTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheService_Contact");
        transform.Find("Colonne2/LanguesBloc/LanguesTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheService_Language");
        transform.Find("Colonne2/PaymentsBloc/PaymentsTitle/Text").GetComponent<Text>().text = LanguageManager.GetValue("FicheService_Payment");

    }
}  
