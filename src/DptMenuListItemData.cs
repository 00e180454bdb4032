/// <summary>
/// Declares a data enumeration for the Departemental template, whose referenced class is
/// DptMenuListItem and whose menu type is a menu item.
/// </summary>
public class DptMenuListItemData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptMenuListItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptMenuListItemData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }
}
