/// <summary>
/// Clés du style "BrirelioMenu" : couleur de la barre et logo selon le côté (mobilité ou tourisme), drapeaux des langues.
/// </summary>
public class BrirelioMenuStyle : InfosEnum
{
    /// <summary>
    /// Marks these entries as style keys rather than other enumeration kinds.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        // The style name these keys belong to; every key below starts with it.
        return "BrirelioMenu";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    /// <summary>
    /// Every key shares the Brirelio template and passes null as the last base argument.
    /// </summary>
    public BrirelioMenuStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio, null)
    {
    }

    /// <summary>
    /// This key is only a prefix; the full key appends a language code, e.g.
    /// BrirelioMenu_languageIcon_fr.
    /// </summary>
    public static BrirelioMenuStyle LanguageIcon = new BrirelioMenuStyle("BrirelioMenu_languageIcon_", InfosType.Image, "Drapeau d'une langue : la clé est suivie du code de la langue (BrirelioMenu_languageIcon_fr)");
    public static BrirelioMenuStyle MobiliteColor = new BrirelioMenuStyle("BrirelioMenu_mobiliteColor", InfosType.Color, "Couleur de la barre côté mobilité");
    public static BrirelioMenuStyle MobiliteLogo = new BrirelioMenuStyle("BrirelioMenu_mobiliteLogo", InfosType.Image, "Logo côté mobilité");
    public static BrirelioMenuStyle TourismeColor = new BrirelioMenuStyle("BrirelioMenu_tourismeColor", InfosType.Color, "Couleur de la barre côté tourisme");
    public static BrirelioMenuStyle TourismeLogo = new BrirelioMenuStyle("BrirelioMenu_tourismeLogo", InfosType.Image, "Logo côté tourisme");
}
