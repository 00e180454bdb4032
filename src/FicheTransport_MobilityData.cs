/// <summary>
/// Clés du contenu lues par FicheTransport_Mobility : description de la ligne et direction du sens affiché.
/// </summary>
public class FicheTransport_MobilityData : InfosEnum
{
    public static FicheTransport_MobilityData description = new FicheTransport_MobilityData("description", InfosType.String, "Description de la ligne");
    public static FicheTransport_MobilityData direction = new FicheTransport_MobilityData("direction", InfosType.String, "Direction du sens affiché");

    public FicheTransport_MobilityData(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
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
