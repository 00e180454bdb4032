/// <summary>
/// Clés du style "DepartementalMenu" : panneau, logo, bouton du département, texte d'accueil, boutons Accueil et Retour,
/// bouton de largeur du panneau ; mainColor et secondaryColor colorent aussi les choix de l'accueil.
/// </summary>
public class DptMenuStyle : InfosEnum
{
    /// <summary>
    /// Style keys of the menu panel itself, read from the style rather than from a content node.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// The reference name DepartementalMenu differs from the class name and matches the
    /// "DepartementalMenu_" prefix of every key below.
    /// </summary>
    public override string GetRefClassName()
    {
        return "DepartementalMenu";
    }

    /// <summary>
    /// Other rather than the Main returned by the fiche key classes.
    /// </summary>
    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    /// <summary>
    /// Departemental template, with null as the last base argument, as in the DptFicheService key
    /// classes.
    /// </summary>
    public DptMenuStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    public static DptMenuStyle mainMenuBgColor = new DptMenuStyle("DepartementalMenu_mainMenuBgColor", InfosType.Color, "Couleur de fond du panneau");
    /// <summary>
    /// Two different images top the panel: Logo on the home screen and Header during navigation.
    /// </summary>
    public static DptMenuStyle Logo = new DptMenuStyle("DepartementalMenu_logo", InfosType.Image, "Logo en haut du panneau (accueil)");
    public static DptMenuStyle Header = new DptMenuStyle("DepartementalMenu_header", InfosType.Image, "Bandeau en haut du panneau (navigation)");
    /// <summary>
    /// mainColor and secondaryColor draw the top and bottom lines of the panel. They also color the
    /// home choices: mainColor for the department or the local office, and secondaryColor for the
    /// other offices.
    /// </summary>
    public static DptMenuStyle mainColor = new DptMenuStyle("DepartementalMenu_mainColor", InfosType.Color, "Couleur principale : ligne du haut, choix du département ou de l'office local");
    public static DptMenuStyle secondaryColor = new DptMenuStyle("DepartementalMenu_secondaryColor", InfosType.Color, "Couleur secondaire : ligne du bas, choix des autres offices");
    public static DptMenuStyle homeDptButtonBg = new DptMenuStyle("DepartementalMenu_homeDptButtonBg", InfosType.Image, "Fond du bouton du département");
    /// <summary>
    /// Per its description, the text is read with a language suffix, for example
    /// "DepartementalMenu_homeDptButtonText_en" for English; homeText follows the same rule.
    /// </summary>
    public static DptMenuStyle homeDptButtonText = new DptMenuStyle("DepartementalMenu_homeDptButtonText", InfosType.String, "Texte du bouton du département (suffixé par la langue : _en)");
    /// <summary>
    /// Holds the name of a text style, not the text itself; when set, the button text takes that
    /// style's font.
    /// </summary>
    public static DptMenuStyle homeDptButtonTextStyle = new DptMenuStyle("DepartementalMenu_homeDptButtonTextStyle", InfosType.String, "Si renseigné, le texte du bouton du département prend la police de ce style");
    /// <summary>
    /// A Vector4 read as (left, top, right, bottom). For example, (20, 10, 20, 10) indents the text
    /// by 20 on each side and by 10 above and below.
    /// </summary>
    public static DptMenuStyle homeDptButtonText_margin = new DptMenuStyle("DepartementalMenu_homeDptButtonText_margin", InfosType.Vector4, "Marges du texte du bouton du département (gauche, haut, droite, bas)");
    public static DptMenuStyle homeText = new DptMenuStyle("DepartementalMenu_homeText", InfosType.String, "Texte d'accueil (suffixé par la langue : _en)");
    /// <summary>
    /// The Home and Back buttons each get a background color and an icon image.
    /// </summary>
    public static DptMenuStyle homeColorBg = new DptMenuStyle("DepartementalMenu_homeColorBg", InfosType.Color, "Couleur du bouton Accueil");
    public static DptMenuStyle home = new DptMenuStyle("DepartementalMenu_home", InfosType.Image, "Icône du bouton Accueil");
    public static DptMenuStyle backColorBg = new DptMenuStyle("DepartementalMenu_backColorBg", InfosType.Color, "Couleur du bouton Retour");
    public static DptMenuStyle back = new DptMenuStyle("DepartementalMenu_back", InfosType.Image, "Icône du bouton Retour");
    /// <summary>
    /// SwitchButton and SwitchArrow make up the button that changes the panel width.
    /// </summary>
    public static DptMenuStyle SwitchButton = new DptMenuStyle("DepartementalMenu_switchButton", InfosType.Image, "Fond du bouton de largeur du panneau");
    public static DptMenuStyle SwitchArrow = new DptMenuStyle("DepartementalMenu_switchArrow", InfosType.Image, "Flèche du bouton de largeur du panneau");
}
