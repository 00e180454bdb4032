/// <summary>
/// Clés du style de l'onglet "S'y rendre" des fiches départementales (DptFicheService, DptFicheRando).
/// </summary>
public class DptFicheGotoStyle : InfosEnum
{
    /// <summary>
    /// Marks every key of this class as a style entry, unlike the Data classes of the same fiches,
    /// which return EnumerationType.Data.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Reference name shared with the prefix of each key below ("DptFicheGoto_"), so a key's owner
    /// can be read from its name.
    /// </summary>
    public override string GetRefClassName()
    {
        return "DptFicheGoto";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// Every key is tied to the Departemental template, and the last base argument is always null
    /// here.
    /// </summary>
    public DptFicheGotoStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    /// <summary>
    /// Two color keys: one for all transport-mode icons and one that overrides it for the selected
    /// mode.
    /// </summary>
    public static DptFicheGotoStyle gotoColor = new DptFicheGotoStyle("DptFicheGoto_gotoColor", InfosType.Color, "Couleur des icônes des modes de déplacement");
    public static DptFicheGotoStyle gotoColor_selected = new DptFicheGotoStyle("DptFicheGoto_gotoColor_selected", InfosType.Color, "Couleur de l'icône du mode de déplacement choisi");
    public static DptFicheGotoStyle goto_addressIcon = new DptFicheGotoStyle("DptFicheGoto_addressIcon", InfosType.Image, "Icône de l'adresse");
    public static DptFicheGotoStyle goto_distanceIcon = new DptFicheGotoStyle("DptFicheGoto_distanceIcon", InfosType.Image, "Icône de la distance");
    public static DptFicheGotoStyle goto_walkIcon = new DptFicheGotoStyle("DptFicheGoto_walkIcon", InfosType.Image, "Icône à pied");
    public static DptFicheGotoStyle goto_cycleIcon = new DptFicheGotoStyle("DptFicheGoto_cycleIcon", InfosType.Image, "Icône à vélo");
    public static DptFicheGotoStyle goto_carIcon = new DptFicheGotoStyle("DptFicheGoto_carIcon", InfosType.Image, "Icône en voiture");
    /// <summary>
    /// The QR button takes its icon and its background as two separate image keys.
    /// </summary>
    public static DptFicheGotoStyle goto_QRIcon = new DptFicheGotoStyle("DptFicheGoto_QRIcon", InfosType.Image, "Icône du bouton du QR code de la destination");
    public static DptFicheGotoStyle goto_QRbg = new DptFicheGotoStyle("DptFicheGoto_QRbg", InfosType.Image, "Fond du bouton du QR code de la destination");
}
