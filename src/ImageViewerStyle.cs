/// <summary>
/// Declares the image viewer's style entries. It reports itself as a Style enumeration for the
/// class "ImageViewer" in the Other menu, with one image entry for the play button icon, for every
/// template.
/// </summary>
public class ImageViewerStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "ImageViewer";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public ImageViewerStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.All, null)
    {

    }

    public static ImageViewerStyle playButton = new ImageViewerStyle("ImageViewer_play", InfosType.Image, "Icone du bouton play");

}
