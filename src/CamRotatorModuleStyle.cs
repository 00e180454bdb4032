/*
 * Declares the style entries that CamRotatorModule reads: the strip's background sprite, the 360°
 * panorama texture scrolled inside it, a sprite stretched over the whole strip, the strip's
 * anchored position, and its size. Only the size's x component, the width, is used, because the
 * height is derived from the field of view and the image's aspect.
 */
using UnityEngine;
using UnityEngine.UI;

public class CamRotatorModuleStyle : InfosEnum
{
    public static CamRotatorModuleStyle Background = new CamRotatorModuleStyle("CamRotatorModule_BackgroundImage", InfosType.Image, "Image de fond");
    public static CamRotatorModuleStyle FrontImage = new CamRotatorModuleStyle("CamRotatorModule_FrontImage", InfosType.Image, "Image front");
	public static CamRotatorModuleStyle CenterImage = new CamRotatorModuleStyle("CamRotatorModule_CenterImage", InfosType.Image, "Image Center");
    public static CamRotatorModuleStyle Position = new CamRotatorModuleStyle("CamRotatorModule_Position", InfosType.Vector2, "Position de la boussole");
	public static CamRotatorModuleStyle Size = new CamRotatorModuleStyle("CamRotatorModule_Size", InfosType.Vector2, "Taille de la boussole");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "CamRotatorModule";
    }
    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Module;
    }

    public CamRotatorModuleStyle(string name, InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.All, null)
    {
    }
}
