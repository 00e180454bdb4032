/// <summary>
/// Clés de style de NetworkMenuItem, en plus du fond de SimpleMenuItem.
/// </summary>
public class NetworkMenuItemStyle : SimpleMenuItemStyle
{
    /// <summary>
    /// Same reference name as NetworkMenuItemData, so the content keys and style keys of
    /// NetworkMenuItem are grouped under one class.
    /// </summary>
    public override string GetRefClassName()
    {
        return "NetworkMenuItem";
    }

    public NetworkMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    public static NetworkMenuItemStyle Height = new NetworkMenuItemStyle("NetworkMenuItem_height", InfosType.Integer, "Hauteur de l'élément, hors marges");
    /// <summary>
    /// Vector4 values here are read as left, top, right, bottom; since Height excludes margins,
    /// Height 100 with margins (10, 5, 10, 5) gives 110 in all.
    /// </summary>
    public static NetworkMenuItemStyle Item_Margin = new NetworkMenuItemStyle("NetworkMenuItem_margin", InfosType.Vector4, "Marges de l'élément (gauche, haut, droite, bas)");
    /// <summary>
    /// Default image; when ImageInContent is true, the content's first image
    /// (NetworkMenuItemData.Image) is shown instead.
    /// </summary>
    public static NetworkMenuItemStyle Image = new NetworkMenuItemStyle("NetworkMenuItem_image", InfosType.Image, "Image par défaut");
    public static NetworkMenuItemStyle Image_Color = new NetworkMenuItemStyle("NetworkMenuItem_image_color", InfosType.Color, "Couleur de l'image");
    /// <summary>
    /// Insets of the image inside its frame, in the same left, top, right, bottom order as the
    /// margins.
    /// </summary>
    public static NetworkMenuItemStyle Image_Padding = new NetworkMenuItemStyle("NetworkMenuItem_image_padding", InfosType.Vector4, "Retraits de l'image (gauche, haut, droite, bas)");
    public static NetworkMenuItemStyle ImageFit = new NetworkMenuItemStyle("NetworkMenuItem_imageFit", InfosType.Boolean, "Si vrai l'image remplit son cadre");
    public static NetworkMenuItemStyle ImageInContent = new NetworkMenuItemStyle("NetworkMenuItem_imageInContent", InfosType.Boolean, "Si vrai on affiche la première image du contenu");
    public static NetworkMenuItemStyle Text_Padding = new NetworkMenuItemStyle("NetworkMenuItem_text_padding", InfosType.Vector4, "Retraits du nom (gauche, haut, droite, bas)");
    /// <summary>
    /// A String key: it holds the name of a text style, not the text settings themselves.
    /// </summary>
    public static NetworkMenuItemStyle TextStyle = new NetworkMenuItemStyle("NetworkMenuItem_textStyle", InfosType.String, "Style de texte du nom");
}
