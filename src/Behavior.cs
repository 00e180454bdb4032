/*
 * Reads a node's behaviour JSON object into template names, a style name and the raw world and
 * modules subnodes. The three Style properties each look up the same StyleName again at every
 * access.
 */
using SimpleJSON;

/// <summary>
/// Comportement d'un noeud, lu dans son objet "behaviour" : gabarits (prefabs), style, représentation 3D et modules.
/// </summary>
public class Behavior
{
    private const string cMainKey = "main";
    private const string cMenuItemKey = "menu_item";
    private const string cBreadcrumbKey = "breadcrumb";
    private const string cStyleKey = "style";
    private const string cWorldKey = "world";
    private const string cModulesKey = "modules";

    public string MainTemplate { get; private set; }
    public string MenuItemTemplate { get; private set; }
    public string BreadcrumbTemplate { get; private set; }
    public string StyleName { get; private set; }
    public JSONNode WorldNode { get; private set; }
    public JSONNode ModulesNode { get; private set; }

    public Style MainStyle
    {
        get { return Style.GetStyle(StyleName); }
    }

    public Style BreadcrumbStyle
    {
        get { return Style.GetStyle(StyleName); }
    }

    public Style WorldStyle
    {
        get { return Style.GetStyle(StyleName); }
    }

    public Behavior(JSONNode pNode, DataNode pOwner)
    {
        // A null node is swapped for an empty object, so every lookup below yields empty values
        // instead of failing.
        if (pNode == null)
        {
            pNode = new JSONObject();
        }
        MainTemplate = pNode[cMainKey].Value;
        MenuItemTemplate = pNode[cMenuItemKey].Value;
        BreadcrumbTemplate = pNode[cBreadcrumbKey].Value;
        StyleName = pNode[cStyleKey].Value;
        // Kept as raw JSON, so callers can read the world and modules settings themselves.
        WorldNode = pNode[cWorldKey];
        ModulesNode = pNode[cModulesKey];
    }
}
