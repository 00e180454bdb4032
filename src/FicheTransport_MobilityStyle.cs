/// <summary>
/// Clés de style lues par FicheTransport_Mobility : la couleur de la ligne (écrite par GTFSModule et InstantSystemModule).
/// </summary>
public class FicheTransport_MobilityStyle : InfosEnum
{
    public static FicheTransport_MobilityStyle color = new FicheTransport_MobilityStyle("WelvavioFicheTransport_color", InfosType.Color, "Couleur de la ligne");

    public FicheTransport_MobilityStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "FicheTransport_Mobility";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
