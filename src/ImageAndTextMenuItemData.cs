/// <summary>
/// Clés du contenu lues par ImageAndTextMenuItem.
/// </summary>
public class ImageAndTextMenuItemData : SimpleMenuItemData
{
    /// <summary>
    /// Only the reference name changes; everything else is inherited from SimpleMenuItemData.
    /// </summary>
    public override string GetRefClassName()
    {
        return "ImageAndTextMenuItem";
    }

    public ImageAndTextMenuItemData(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    /// <summary>
    /// An array of images from the content; only the first one is displayed.
    /// </summary>
    public static ImageAndTextMenuItemData Image = new ImageAndTextMenuItemData("images", InfosType.StringArray, "Images du contenu, la première est affichée");
}
