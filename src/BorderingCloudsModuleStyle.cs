/*
 * Declares the single style entry that BorderingCloudsModule reads: an optional Vector4 of terrain
 * limits in (xMin, xMax, yMin, yMax) order, listed under the module menu for every template.
 */
using UnityEngine;

public class BorderingCloudsModuleStyle : InfosEnum
{
    public static BorderingCloudsModuleStyle TerrainsLimits = new BorderingCloudsModuleStyle("BorderingCloudsModule_Limits", InfosType.Vector4, "Limite des nuages (xMin, xMax, yMin, yMax) ");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "BorderingCloudsModule";
    }
    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Module;
    }

    public BorderingCloudsModuleStyle(string name, InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.All, null)
    {
    }
}
