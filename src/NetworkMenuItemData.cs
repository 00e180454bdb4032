/// <summary>
/// Clés du contenu lues par NetworkMenuItem.
/// </summary>
public class NetworkMenuItemData : SimpleMenuItemData
{
    public override string GetRefClassName()
    {
        return "NetworkMenuItem";
    }

    public NetworkMenuItemData(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    /// <summary>
    /// Unlike the style keys, this content key has no class prefix: it is the raw "images" field,
    /// of which only the first element is shown.
    /// </summary>
    public static NetworkMenuItemData Image = new NetworkMenuItemData("images", InfosType.StringArray, "Images du contenu, la première est affichée");
}
