/*
 * Holds the icon and colour style keys for breadcrumbs and a breadcrumb item component. Init binds
 * the item to a node, applies the icon and colours, makes a click navigate to that node, and parks
 * the item off-screen so the manager's move animation slides it in. UpdateSize runs at Init and on
 * every OnOpen. It swaps the colours depending on whether the node is the current page and sets
 * the left padding that leaves room for the overlapping previous crumb.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WelvavioBreadcrumbStyle : InfosEnum
{
    public static WelvavioBreadcrumbStyle icon = new WelvavioBreadcrumbStyle("WelvavioBreadcrumbStyle_icon", InfosType.Image, "Icone");
    public static WelvavioBreadcrumbStyle color = new WelvavioBreadcrumbStyle("WelvavioBreadcrumbStyle_color", InfosType.Color, "Couleur de l'icone");

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WelvavioBreadcrumb";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Breadcrumb;
    }

    public WelvavioBreadcrumbStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }
}

public class WelvavioBreadcrumbData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "WelvavioBreadcrumb";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Breadcrumb;
    }

    public WelvavioBreadcrumbData(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }
}

public class WelvavioBreadcrumb : MonoBehaviour, IMenu<WelvavioBreadcrumbStyle, WelvavioBreadcrumbData>
{
    #region IMenu
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => false;
    #endregion

    #region variables
    private Image icon;
    private Image background;
    private Text nameTxt;
    private Style currentStyle;
    #endregion

    #region IMenu functions
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        currentStyle = pStyle;
        background = GetComponent<Image>();
        nameTxt = GetComponentInChildren<Text>();
        icon = RectTr.Find("Icon").GetComponent<Image>();

        icon.sprite = pStyle.GetSprite(WelvavioBreadcrumbStyle.icon);
        background.color = Color.white;
        icon.color = nameTxt.color = pStyle.GetColor(WelvavioBreadcrumbStyle.color);
        nameTxt.text = CurrentData.Name;
        GetComponent<CanvasGroup>().alpha = 1;
        GetComponent<Button>().onClick.AddListener(() => { BaseApplication.GetInstance().MenuMgr.NavigateTo(CurrentData); });
        // Starting at x -500 makes the first row layout slide the crumb in from the left.
        RectTr.anchoredPosition = new Vector2(-500,0);
        UpdateSize();
    }

    /// <summary>
    /// The crumb for the current URL gets a white background with coloured text and icon; every
    /// other crumb gets the reverse. A left padding of 90 matches the 90 px overlap the manager
    /// uses between crumbs; templates whose MainTemplate contains "Full" use 10.
    /// </summary>
    private void UpdateSize()
    {
        if (BaseApplication.GetInstance().MenuMgr.CurrentUrl != CurrentData.Url)
        {
            icon.color = nameTxt.color = Color.white;
            background.color = currentStyle.GetColor(WelvavioBreadcrumbStyle.color);
        }
        else
        {
            icon.color = nameTxt.color = currentStyle.GetColor(WelvavioBreadcrumbStyle.color);
            background.color = Color.white;
        }

        LayoutGroup layout = GetComponent<HorizontalLayoutGroup>();
        RectOffset pad = layout.padding;
        int leftMargin = 90;
        if (CurrentData.Behaviour.MainTemplate.Contains("Full"))
        {
            leftMargin = 10;
        }
        pad.left = leftMargin;
        layout.padding = pad;
    }

    public IEnumerator OnOpen()
    {
        UpdateSize();
        yield break;
    }

    /// <summary>
    /// Closing destroys the GameObject, and any exception thrown by Destroy is swallowed by the
    /// empty catch.
    /// </summary>
    public IEnumerator OnClose()
    {
        try
        {
            Destroy(gameObject);
        }catch { }
        yield break;
    }

    /// <summary>
    /// Selection has no effect on a breadcrumb; Select and Deselect are empty.
    /// </summary>
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
    #endregion
}
