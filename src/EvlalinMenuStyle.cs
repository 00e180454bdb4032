/// <summary>
/// Clés du style "EvlalinMenu" : fond, décors de l'heure, barre de défilement, boutons Accueil et Retour, fil d'Ariane.
/// </summary>
public class EvlalinMenuStyle : InfosEnum
{
    /// <summary>
    /// Style keys of the Evlalin menu, read from the style and not from content.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Matches the "EvlalinMenu_" prefix carried by each key below.
    /// </summary>
    public override string GetRefClassName()
    {
        return "EvlalinMenu";
    }

    /// <summary>
    /// Other, like DptMenuStyle, rather than the Main of the fiche key classes.
    /// </summary>
    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    /// <summary>
    /// Bound to the Evlalin template, with null as the last base argument.
    /// </summary>
    public EvlalinMenuStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Evlalin, null)
    {
    }

    /// <summary>
    /// The background is an image, while the bottom of the menu has only a plain color.
    /// </summary>
    public static EvlalinMenuStyle BackgroundImage = new EvlalinMenuStyle("EvlalinMenu_backgroundImage", InfosType.Image, "Image de fond");
    public static EvlalinMenuStyle BottomColor = new EvlalinMenuStyle("EvlalinMenu_bottomColor", InfosType.Color, "Couleur du bas du menu");
    /// <summary>
    /// Two colors for the scroll bar: its track (background) and its handle (cursor).
    /// </summary>
    public static EvlalinMenuStyle ScrollColorBackground = new EvlalinMenuStyle("EvlalinMenu_scrollColorBackground", InfosType.Color, "Couleur du fond de la barre de défilement");
    public static EvlalinMenuStyle ScrollColor = new EvlalinMenuStyle("EvlalinMenu_scrollColor", InfosType.Color, "Couleur du curseur de la barre de défilement");
    /// <summary>
    /// The two time decorations are separate images, left and right, but TimeDecoratorColor gives
    /// both the same color.
    /// </summary>
    public static EvlalinMenuStyle TimeDecoratorLeftImage = new EvlalinMenuStyle("EvlalinMenu_timeDecoratorLeftImage", InfosType.Image, "Décor à gauche de l'heure");
    public static EvlalinMenuStyle TimeDecoratorRightImage = new EvlalinMenuStyle("EvlalinMenu_timeDecoratorRightImage", InfosType.Image, "Décor à droite de l'heure");
    public static EvlalinMenuStyle TimeDecoratorColor = new EvlalinMenuStyle("EvlalinMenu_timeDecoratorColor", InfosType.Color, "Couleur des décors de l'heure");
    /// <summary>
    /// Home and Back share one border color and one background color; their icons, icon colors and
    /// text colors are set per button.
    /// </summary>
    public static EvlalinMenuStyle NavButtons_Border = new EvlalinMenuStyle("EvlalinMenu_navButtons_border", InfosType.Color, "Couleur du cadre des boutons Accueil et Retour");
    public static EvlalinMenuStyle NavButtons_Bg = new EvlalinMenuStyle("EvlalinMenu_navButtons_bg", InfosType.Color, "Couleur de fond des boutons Accueil et Retour");
    /// <summary>
    /// Each button pairs its icon image with its own icon color, so the two icons can differ in
    /// both shape and tint.
    /// </summary>
    public static EvlalinMenuStyle HomeIcon = new EvlalinMenuStyle("EvlalinMenu_homeIcon", InfosType.Image, "Icône du bouton Accueil");
    public static EvlalinMenuStyle HomeIconColor = new EvlalinMenuStyle("EvlalinMenu_homeIconColor", InfosType.Color, "Couleur de l'icône du bouton Accueil");
    public static EvlalinMenuStyle BackIcon = new EvlalinMenuStyle("EvlalinMenu_backIcon", InfosType.Image, "Icône du bouton Retour");
    public static EvlalinMenuStyle BackIconColor = new EvlalinMenuStyle("EvlalinMenu_backIconColor", InfosType.Color, "Couleur de l'icône du bouton Retour");
    /// <summary>
    /// Text colors are set per button and are separate from the icon colors above.
    /// </summary>
    public static EvlalinMenuStyle HomeTextColor = new EvlalinMenuStyle("EvlalinMenu_homeTextColor", InfosType.Color, "Couleur du texte du bouton Accueil");
    public static EvlalinMenuStyle BackTextColor = new EvlalinMenuStyle("EvlalinMenu_backTextColor", InfosType.Color, "Couleur du texte du bouton Retour");
    /// <summary>
    /// Only the background of the breadcrumb has a key here.
    /// </summary>
    public static EvlalinMenuStyle BreadcrumbBgColor = new EvlalinMenuStyle("EvlalinMenu_breadcrumbBgColor", InfosType.Color, "Couleur de fond du fil d'Ariane");
}
