/// <summary>
/// Clé de configuration, de style ou de donnée : son nom (Value) est la clé lue dans les styles et le contenu JSON.
/// </summary>
public abstract class InfosEnum
{
    /// <summary>
    /// Kind of key a subclass declares, returned by GetEnumType; the style key classes shown here
    /// all return Style.
    /// </summary>
    public enum EnumerationType
    {
        Config,
        Data,
        Style
    }

    /// <summary>
    /// Expected type of the value stored under the key, e.g. Image for a JourneyStyle icon,
    /// StringArray for the content's image list.
    /// </summary>
    public enum InfosType
    {
        Boolean,
        Color,
        Image,
        Integer,
        String,
        StringArray,
        Vector2,
        Vector4,
        Video
    }

    public enum MenuType
    {
        Breadcrumb,
        Main,
        MenuItem,
        Module,
        Other,
        Popup
    }

    /// <summary>
    /// Template the key applies to: JourneyStyle passes All, LabelStyle passes Jalrobex.
    /// </summary>
    public enum Template
    {
        All,
        Brirelio,
        Departemental,
        Evlalin,
        Jalrobex
    }

    public string Value { get; private set; }
    public InfosType Type { get; private set; }
    public string Description { get; private set; }
    public Template TemplateType { get; private set; }
    /// <summary>
    /// Optional enclosing key; null whenever the constructor's last argument is left out.
    /// </summary>
    public InfosEnum Parent { get; private set; }

    protected InfosEnum(string pName, InfosType pType, string pDesc, Template pTemplate, InfosEnum pParent = null)
    {
        Value = pName;
        Type = pType;
        Description = pDesc;
        TemplateType = pTemplate;
        Parent = pParent;
    }

    public abstract EnumerationType GetEnumType();

    public abstract MenuType GetMenuType();

    /// <summary>
    /// Name of the reading class, e.g. "Journey" or "Label"; each style key name shown starts with
    /// it plus an underscore.
    /// </summary>
    public abstract string GetRefClassName();
}
