/// <summary>
/// Clés du style lues par DptFicheListItem : couleur du repère, image par défaut, couleurs de la disponibilité.
/// </summary>
public class DptFicheListItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        // Same reference name as DptFicheListItemData; the two classes differ only by GetEnumType.
        return "DptFicheListItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    /// <summary>
    /// Declared with the Departemental template and a null last argument, like the other keys of
    /// these fiches.
    /// </summary>
    public DptFicheListItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    public static DptFicheListItemStyle Color = new DptFicheListItemStyle("DptFicheListItem_color", InfosType.Color, "Couleur du repère de la fiche");
    /// <summary>
    /// Image key used as a fallback when the fiche has no image of its own, per its description.
    /// </summary>
    public static DptFicheListItemStyle NoImage = new DptFicheListItemStyle("DptFicheListItem_noImage", InfosType.Image, "Image affichée quand la fiche n'en a pas");
    /// <summary>
    /// Availability uses three color keys, one per state, including a state for missing
    /// information.
    /// </summary>
    public static DptFicheListItemStyle ColorOpen = new DptFicheListItemStyle("DptFicheListItem_colorOpen", InfosType.Color, "Couleur de la disponibilité : ouvert");
    public static DptFicheListItemStyle ColorClose = new DptFicheListItemStyle("DptFicheListItem_colorClose", InfosType.Color, "Couleur de la disponibilité : fermé");
    public static DptFicheListItemStyle ColorUnknown = new DptFicheListItemStyle("DptFicheListItem_colorUnknown", InfosType.Color, "Couleur de la disponibilité : non renseignée");
}
