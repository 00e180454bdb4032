/// <summary>
/// Clés du contenu d'une fiche de domaine skiable (FicheDomaine) ; ses médias sont ceux des fiches (FicheServiceBaseData.Medias).
/// </summary>
public class FicheDomaineData : InfosEnum
{
    /// <summary>
    /// Content keys carry no prefix, so "description" and "city" are the same strings as the keys
    /// of those names in DptFicheServiceData.
    /// </summary>
    public static FicheDomaineData description = new FicheDomaineData("description", InfosType.String, "Description du domaine");
    public static FicheDomaineData city = new FicheDomaineData("city", InfosType.String, "Commune du domaine");
    /// <summary>
    /// The altitudes and the distance are strings, not integers, even though they hold numbers in
    /// meters or kilometers.
    /// </summary>
    public static FicheDomaineData altMin = new FicheDomaineData("altMin", InfosType.String, "Altitude du bas du domaine, en mètres");
    public static FicheDomaineData altMax = new FicheDomaineData("altMax", InfosType.String, "Altitude du haut du domaine, en mètres");
    /// <summary>
    /// Optional: per its description, when it is not given, the distance is computed from the
    /// tracks of the slopes.
    /// </summary>
    public static FicheDomaineData slope_distance = new FicheDomaineData("slope_distance", InfosType.String, "Kilomètres de pistes (sinon calculés d'après les tracés des pistes)");
    public static FicheDomaineData activities = new FicheDomaineData("activities", InfosType.StringArray, "Activités du domaine");
    /// <summary>
    /// Path of the slope map PDF; when given, a button opens it with ViewerPDFModule.
    /// </summary>
    public static FicheDomaineData pdf = new FicheDomaineData("pdf", InfosType.String, "Plan des pistes (PDF) : s'il est donné, un bouton l'ouvre avec ViewerPDFModule");

    /// <summary>
    /// Bound to the Jalrobex template, through the four-argument base constructor.
    /// </summary>
    public FicheDomaineData(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "FicheDomaine";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
