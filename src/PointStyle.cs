/// <summary>
/// Liste les styles d'un point de la carte : taille et images de son icône.
/// </summary>
public class PointStyle : InfosEnum
{
    /// <summary>
    /// Taille de l'icône, en pixels à l'écran.
    /// </summary>
    public static PointStyle size = new PointStyle("Point_size", InfosType.Vector2, "Taille de l'icône, en pixels à l'écran.");

    /// <summary>
    /// Image de l'icône.
    /// </summary>
    public static PointStyle poi = new PointStyle("Point_poi", InfosType.Image, "Image de l'icône.");

    /// <summary>
    /// Image de l'icône quand le point est sélectionné.
    /// </summary>
    public static PointStyle poi_selected = new PointStyle("Point_poi_selected", InfosType.Image, "Image de l'icône quand le point est sélectionné.");

    public PointStyle(string name, InfosType type, string description) : base(name, type, description, Template.All, null)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Point";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}
