using UnityEngine;

public class WelvavioAroundMeStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WelvavioAroundMe";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public WelvavioAroundMeStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }
}

public class WelvavioAroundMeData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "WelvavioAroundMe";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public WelvavioAroundMeData(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }
}
