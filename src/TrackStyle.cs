/// <summary>
/// Liste les styles d'un tracé (ligne) de la carte.
/// </summary>
public class TrackStyle : InfosEnum
{
    /// <summary>
    /// Couleur du tracé.
    /// </summary>
    public static TrackStyle mainColor = new TrackStyle("Track_mainColor", InfosType.Color, "Couleur du tracé.");

    public TrackStyle(string name, InfosType type, string description) : base(name, type, description, Template.All, null)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Track";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}
