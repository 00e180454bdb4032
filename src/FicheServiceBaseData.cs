/// <summary>
/// Clés du contenu d'une fiche de service (FicheServiceBase ; les médias sont lus aussi par les autres fiches).
/// </summary>
public class FicheServiceBaseData : InfosEnum
{
    /// <summary>
    /// Keys without a prefix; type, description, address, phone, web and languages are the same
    /// strings as in DptFicheServiceData.
    /// </summary>
    public static FicheServiceBaseData TypeCard = new FicheServiceBaseData("type", InfosType.String, "Type du lieu, affiché sous le titre");
    public static FicheServiceBaseData DescriptionCard = new FicheServiceBaseData("description", InfosType.String, "Description du lieu");
    public static FicheServiceBaseData address = new FicheServiceBaseData("address", InfosType.String, "Adresse");
    public static FicheServiceBaseData mails = new FicheServiceBaseData("mails", InfosType.String, "Adresse électronique");
    /// <summary>
    /// Here web is a single site, whereas DptFicheServiceData.web holds several sites, one per
    /// line.
    /// </summary>
    public static FicheServiceBaseData web = new FicheServiceBaseData("web", InfosType.String, "Site internet");
    public static FicheServiceBaseData phone = new FicheServiceBaseData("phone", InfosType.String, "Téléphone");
    /// <summary>
    /// The text shown as the fiche's QR code, separate from the web key.
    /// </summary>
    public static FicheServiceBaseData qrcode = new FicheServiceBaseData("qrcode", InfosType.String, "Texte du QR code affiché sur la fiche");
    /// <summary>
    /// An integer count of stars; each point of the note uses the
    /// FicheServiceBaseStyle.notation_icon image.
    /// </summary>
    public static FicheServiceBaseData notation = new FicheServiceBaseData("notation", InfosType.Integer, "Note du lieu (nombre d'étoiles)");
    /// <summary>
    /// Each media entry holds a url, a title and credits; other fiches, such as FicheDomaine and
    /// DptFicheService, read this same key.
    /// </summary>
    public static FicheServiceBaseData Medias = new FicheServiceBaseData("medias", InfosType.StringArray, "Médias de la fiche : { url, title, credits }");
    public static FicheServiceBaseData languages = new FicheServiceBaseData("languages", InfosType.StringArray, "Langues parlées");
    public static FicheServiceBaseData payment = new FicheServiceBaseData("payment", InfosType.StringArray, "Moyens de paiement");
    /// <summary>
    /// Each label is the name of a style, not text to display.
    /// </summary>
    public static FicheServiceBaseData Labels = new FicheServiceBaseData("labels", InfosType.StringArray, "Labels du lieu (noms de styles)");

    /// <summary>
    /// Template.All makes these content keys available to every template, while
    /// FicheServiceBaseStyle is bound to Jalrobex.
    /// </summary>
    public FicheServiceBaseData(string name, InfosType type, string desc) : base(name, type, desc, Template.All)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "FicheServiceBase";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
