/// <summary>
/// Clés de style de ImageAndTextMenuItem, en plus de celles de SimpleMenuItem (fond, sélection, séparation).
/// </summary>
public class ImageAndTextMenuItemStyle : SimpleMenuItemStyle
{
    /// <summary>
    /// Only the reference name is overridden; the base keys for background, selection and separator
    /// come from SimpleMenuItemStyle.
    /// </summary>
    public override string GetRefClassName()
    {
        return "ImageAndTextMenuItem";
    }

    public ImageAndTextMenuItemStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    /// <summary>
    /// An integer height that excludes the margins; the Item_Margin values come on top of it.
    /// </summary>
    public static ImageAndTextMenuItemStyle Height = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_height", InfosType.Integer, "Hauteur de l'élément, hors marges");
    /// <summary>
    /// Every Vector4 margin and padding key here uses the order (left, top, right, bottom).
    /// </summary>
    public static ImageAndTextMenuItemStyle Item_Margin = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_margin", InfosType.Vector4, "Marges de l'élément (gauche, haut, droite, bas)");
    /// <summary>
    /// The fallback image; per its description, when ImageInContent is true, the first image of the
    /// content (ImageAndTextMenuItemData.Image) is shown instead.
    /// </summary>
    public static ImageAndTextMenuItemStyle Image = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_image", InfosType.Image, "Image par défaut");
    public static ImageAndTextMenuItemStyle Image_Color = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_image_color", InfosType.Color, "Couleur de l'image");
    public static ImageAndTextMenuItemStyle Image_Padding = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_image_padding", InfosType.Vector4, "Retraits de l'image (gauche, haut, droite, bas)");
    /// <summary>
    /// A boolean: when true, the image fills its frame.
    /// </summary>
    public static ImageAndTextMenuItemStyle ImageFit = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_imageFit", InfosType.Boolean, "Si vrai l'image remplit son cadre");
    public static ImageAndTextMenuItemStyle ImageInContent = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_imageInContent", InfosType.Boolean, "Si vrai on affiche la première image du contenu");
    public static ImageAndTextMenuItemStyle Text_Padding = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_text_padding", InfosType.Vector4, "Retraits du nom (gauche, haut, droite, bas)");
    public static ImageAndTextMenuItemStyle TextStyle = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_textStyle", InfosType.String, "Style de texte du nom");
    /// <summary>
    /// Holds the name of a content key, not text; the value stored under that key is shown below
    /// the name.
    /// </summary>
    public static ImageAndTextMenuItemStyle TextInfo_Key = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_textInfo_key", InfosType.String, "Clé du contenu affichée sous le nom");
    public static ImageAndTextMenuItemStyle TextInfo_Padding = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_textInfo_padding", InfosType.Vector4, "Retraits de l'information (gauche, haut, droite, bas)");
    /// <summary>
    /// Like TextStyle, this holds the name of a text style, here applied to the information line.
    /// </summary>
    public static ImageAndTextMenuItemStyle TextInfoStyle = new ImageAndTextMenuItemStyle("ImageAndTextMenuItem_textInfoStyle", InfosType.String, "Style de texte de l'information");
}
