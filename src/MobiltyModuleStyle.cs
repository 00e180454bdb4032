/*
 * Describes the mobility module's style for the enumeration registry: a Style entry that refers to
 * class name MobiltyModule, appears as a module menu and is available for all templates.
 */
using UnityEngine;

using UnityEngine.Networking;
using UnityEngine.UI;
public class MobiltyModuleStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "MobiltyModule";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }

    public MobiltyModuleStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.All, null)
    {

    }
}
