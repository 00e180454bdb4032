/// <summary>
/// Clés du style lues par DptFicheService : couleurs de la fiche et de la disponibilité, icônes de l'onglet description.
/// </summary>
public class DptFicheServiceStyle : InfosEnum
{
    /// <summary>
    /// Style, not Data: these entries are looked up in the style, while DptFicheServiceData names
    /// keys of the content.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Same reference name as DptFicheServiceData, so the colors and icons below belong to the menu
    /// that reads those content keys.
    /// </summary>
    public override string GetRefClassName()
    {
        return "DptFicheService";
    }

    /// <summary>
    /// Main, like DptFicheServiceData, whereas DptMenuStyle returns Other.
    /// </summary>
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// Bound to the Departemental template, with null as the last base argument, as in
    /// DptFicheServiceData.
    /// </summary>
    public DptFicheServiceStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    /// <summary>
    /// Unlike the bare content keys, style keys carry the "DptFicheService_" prefix, so each key
    /// string names its menu.
    /// </summary>
    public static DptFicheServiceStyle mainColor = new DptFicheServiceStyle("DptFicheService_mainColor", InfosType.Color, "Couleur principale : séparateurs, onglets, services");
    public static DptFicheServiceStyle iconColor = new DptFicheServiceStyle("DptFicheService_iconColor", InfosType.Color, "Couleur des icônes");
    /// <summary>
    /// These keys have the same meaning as FicheBaseStyle.availabilityColorOpen and
    /// availabilityColorClose but are separate keys under this menu's prefix. There is no key for
    /// an unknown availability here.
    /// </summary>
    public static DptFicheServiceStyle availabilityColorOpen = new DptFicheServiceStyle("DptFicheService_availabilityColorOpen", InfosType.Color, "Couleur de la disponibilité : ouvert");
    public static DptFicheServiceStyle availabilityColorClose = new DptFicheServiceStyle("DptFicheService_availabilityColorClose", InfosType.Color, "Couleur de la disponibilité : fermé");
    public static DptFicheServiceStyle cityIcon = new DptFicheServiceStyle("DptFicheService_cityIcon", InfosType.Image, "Icône de la ligne d'adresse");
    /// <summary>
    /// The description_* images are the icons of the description tab, one each for phone, web,
    /// opening, prices and languages. The last one ends in "language", in the singular.
    /// </summary>
    public static DptFicheServiceStyle description_phone = new DptFicheServiceStyle("DptFicheService_description_phone", InfosType.Image, "Icône du téléphone");
    public static DptFicheServiceStyle description_web = new DptFicheServiceStyle("DptFicheService_description_web", InfosType.Image, "Icône du site internet");
    public static DptFicheServiceStyle description_opening = new DptFicheServiceStyle("DptFicheService_description_opening", InfosType.Image, "Icône des horaires d'ouverture");
    public static DptFicheServiceStyle description_prices = new DptFicheServiceStyle("DptFicheService_description_prices", InfosType.Image, "Icône des tarifs");
    public static DptFicheServiceStyle description_language = new DptFicheServiceStyle("DptFicheService_description_language", InfosType.Image, "Icône des langues parlées");
    /// <summary>
    /// A background image for the website button rather than an icon, although it shares the
    /// description_ prefix with the icons.
    /// </summary>
    public static DptFicheServiceStyle description_webBg = new DptFicheServiceStyle("DptFicheService_description_webBg", InfosType.Image, "Fond du bouton du site internet");
}
