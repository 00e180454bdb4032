/// <summary>
/// Clés de style lues par WelvavioStopPointPopup : la couleur de la ligne de l'arrêt (écrite par GTFSModule et InstantSystemModule).
/// </summary>
public class WelvavioStopPointPopupStyle : InfosEnum
{
    public static WelvavioStopPointPopupStyle Color = new WelvavioStopPointPopupStyle("WelvavioStopPointPopup_Color", InfosType.Color, "Couleur de la ligne");

    public WelvavioStopPointPopupStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WelvavioStopPointPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }
}
