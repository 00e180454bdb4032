/// <summary>
/// Liste les styles d'une zone (polygone) de la carte.
/// </summary>
public class ZoneStyle : InfosEnum
{
    /// <summary>
    /// Couleur du contour de la zone.
    /// </summary>
    public static ZoneStyle mainColor = new ZoneStyle("Zone_mainColor", InfosType.Color, "Couleur du contour de la zone.");

    public ZoneStyle(string name, InfosType type, string description) : base(name, type, description, Template.All, null)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Zone";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}
