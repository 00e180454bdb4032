/// <summary>
/// Clés du contenu lues par DptFicheListItem.
/// </summary>
public class DptFicheListItemData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        // Content keys, as opposed to DptFicheListItemStyle, which lists the style keys of the
        // same item.
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptFicheListItem";
    }

    public override MenuType GetMenuType()
    {
        // MenuItem, not Main: these keys belong to list entries, while the fiche key classes
        // return MenuType.Main.
        return MenuType.MenuItem;
    }

    public DptFicheListItemData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    public static DptFicheListItemData City = new DptFicheListItemData("city", InfosType.String, "Commune de la fiche");
    /// <summary>
    /// Key names here carry no class prefix, unlike the style keys; "city" is also a key name in
    /// DptFicheRandoData.
    /// </summary>
    public static DptFicheListItemData Images = new DptFicheListItemData("images", InfosType.StringArray, "Images de la fiche, la première qui n'est pas une vidéo est affichée");
    public static DptFicheListItemData Medias = new DptFicheListItemData("medias", InfosType.StringArray, "Médias de la fiche, lus quand elle n'a pas d'image");
    /// <summary>
    /// Per its description, "url" is read inside each entry of the medias array, not at the top
    /// level of the node.
    /// </summary>
    public static DptFicheListItemData Medias_URL = new DptFicheListItemData("url", InfosType.String, "Adresse d'un média");
}
