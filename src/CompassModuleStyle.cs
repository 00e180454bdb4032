/*
 * Declares the style entries for CompassModule: a background image, a front image, a position and
 * a size, the last two as Vector2. Each entry is a style enumeration listed under the module menu
 * for every template, tied to CompassModule by its class name.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompassModuleStyle : InfosEnum
{
    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }
    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Module;
    }
    public override string GetRefClassName()
    {
        return "CompassModule";
    }

    public static CompassModuleStyle Background = new CompassModuleStyle("CompassModule_BackgroundImage", InfosEnum.InfosType.Image, "Image de fond");
    public static CompassModuleStyle FrontImage = new CompassModuleStyle("CompassModule_FrontImage", InfosEnum.InfosType.Image, "Image front");
    public static CompassModuleStyle Position = new CompassModuleStyle("CompassModule_Position", InfosEnum.InfosType.Vector2, "Position de la boussole");
    public static CompassModuleStyle Size = new CompassModuleStyle("CompassModule_Size", InfosType.Vector2, "Position de la boussole");

    public CompassModuleStyle(string name, InfosEnum.InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.All, null)
    {
    }
}
