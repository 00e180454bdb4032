/*
 * Drives a side menu panel that moves through a tree of DataNode entries addressed by
 * slash-separated URLs such as "/a/b", and keeps the 3D view, camera, breadcrumbs and panel layout
 * in step with the current URL. NavigateTo filters and rewrites the request, then the NavigatingTo
 * coroutine updates breadcrumbs, closes the open menus, moves the camera and shows or hides 3D
 * data, and opens the menu for the new node. The panel has three layouts: home, search and
 * navigation, each set by its own animation group, plus a full or collapsed width toggled by
 * SwitchSizeMenu. The flags mIsHome, isSearch and navigating are shared by all of these coroutines
 * and decide which layout a navigation switches to. Most animations run in the "DptMenu" parallel
 * group of CoroutineObject, and callers wait until its count drops to zero before they clear the
 * navigating flag.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;


/// <summary>
/// Menu manager for the panel; Setup must run before any other member because every method reads
/// the RectTransforms it looks up.
/// </summary>
public class DepartementalMenuManager : MenuManager
{
    /// <summary>
    /// Duration in seconds shared by every panel animation and by the camera and compass lerps
    /// started from SwitchSizeMenu.
    /// </summary>
    public const float cAnimDuration = 0.3f;
    /// <summary>
    /// True while the home layout is shown; set by SwitchingToHome and cleared by the search and
    /// navigation layouts. It makes NavigatingTo skip the home animation when already home, and it
    /// blocks SwitchSizeMenu.
    /// </summary>
    private bool mIsHome = false;

    /// <summary>
    /// Requested width state, toggled at click time by OnSwitchSizeClick and set again by
    /// SwitchSizeMenu once its resize has been started.
    /// </summary>
    public bool IsFullSize { get; private set; } = true;

    /// <summary>
    /// Guard set when a navigation starts and cleared when it settles; while set, NavigateTo
    /// ignores normal requests and OnSwitchSizeClick does nothing.
    /// </summary>
    private bool navigating = false;
    public bool isSearch = false;

    /// <summary>
    /// Only ever stopped in OnSwitchSizeClick; the resize coroutines are started without storing
    /// them here.
    /// </summary>
    private Coroutine switchCoroutine;
    /// <summary>
    /// Pending delayed asset unload, kept so that the next navigation can cancel it before it
    /// fires.
    /// </summary>
    private Coroutine freeResourcesCoroutine;

    /// <summary>
    /// Menus currently open in ZoneMenu; every navigation closes and empties this list before
    /// opening the new menu.
    /// </summary>
    List<IMenu<InfosEnum, InfosEnum>> mMenus = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Subset of mMenus that implements IResizable; these are resized along with the panel in
    /// SwitchSizeMenu, so entries must be removed whenever their menu closes.
    /// </summary>
    List<IResizable> resizableMenus = new List<IResizable>();
    /// <summary>
    /// Breadcrumb menus keyed by cumulative URL prefix, e.g. "/a" and "/a/b" for the URL "/a/b".
    /// </summary>
    Dictionary<string, IMenu<InfosEnum, InfosEnum>> mBreadcrumbs = new Dictionary<string, IMenu<InfosEnum, InfosEnum>>();

    /// <summary>
    /// Camera view rects given as (x, y, width, height) in viewport fractions; the full-size panel
    /// leaves the camera the area from 0.6 to 0.9 horizontally, and the collapsed panel leaves it
    /// 0.2 to 0.85.
    /// </summary>
    private Rect mFullRect = new Rect(0.6f, 0.1f, 0.3f, 0.8f);
    private Rect mLittleRect = new Rect(0.2f, 0.1f, 0.65f, 0.8f);

    private RectTransform MainMenu, ArrowSwitch;
    private RectTransform ZoneMenu;
    private RectTransform BreadcrumbZone;
    private RectTransform HomeDepartement, HomeTextWrapper, SearchZone, SearchList;

    private DataNode selectedNode;

    /// <summary>
    /// Actual width state, set only inside SwitchSizeMenu; breadcrumb sizing and the return to home
    /// read this rather than IsFullSize.
    /// </summary>
    private bool menuFullSize = true;

    /// <summary>
    /// Node ids read once in Setup; navigating to a node whose id is listed here puts WorldMng in
    /// SnowTransition.Snow mode, and any other node puts it back to Default.
    /// </summary>
    private string[] snowsId;

    /// <summary>
    /// World position used as the reference point, set by SetSelectedNode from the fixed GPS
    /// coordinate or from a Point node's position.
    /// </summary>
    public Vector3 RefCoordWorld { get; private set; }
    /// <summary>
    /// Multiplier applied to every pixel size and position in the animations below; it must be set
    /// before those animations are built, since each target is computed when its animation is
    /// created.
    /// </summary>
    public static float ScreenScale = 1;

    /// <summary>
    /// Looks up the child transforms by fixed path before SetStyles and SetHandleClicks, because
    /// both read MainMenu and ArrowSwitch; a missing path leaves the field null and the first use
    /// of it throws.
    /// </summary>
    public override void Setup()
    {
        snowsId = Config.Modules.GetSnowMenuIds();
        MainMenu = transform.Find("MainMenu") as RectTransform;
        ZoneMenu = MainMenu.Find("ZoneMenu") as RectTransform;
        BreadcrumbZone = MainMenu.Find("BreadcrumbZone") as RectTransform;
        ArrowSwitch = MainMenu.Find("ResizeMenuButton/Arrow") as RectTransform;
        HomeDepartement = MainMenu.Find("HomeDepartement") as RectTransform;
        HomeTextWrapper = MainMenu.Find("HomeTextWrapper") as RectTransform;
        SearchZone = MainMenu.Find("SearchZone") as RectTransform;
        SearchList = MainMenu.Find("SearchList") as RectTransform;

        SetStyles();
        SetHandleClicks();

        mIsHome = false;
    }

    /// <summary>
    /// Stores the node whose style drives the panel and updates RefCoordWorld. A URL containing
    /// "departement" uses the configured GPS coordinate converted to world space, a Point map
    /// object uses its own world coordinates, and any other node keeps the previous value. The
    /// panel is then restyled.
    /// </summary>
    private void SetSelectedNode(DataNode pNode)
    {
        selectedNode = pNode;

        if (pNode.Url.Contains("departement"))
        {
            RefCoordWorld = BaseApplication.GetInstance().CoordSystem.GPSToWorld(Config.Other.TabCoord);
        }
        else if (selectedNode.MapObject is Point)
        {
            RefCoordWorld = (selectedNode.MapObject as Point).WorldCoordinates;
        }

        SetStyles();
    }

    /// <summary>
    /// Applies colours, sprites and texts from the selected node's main style, or from the
    /// "DepartementalMenu" style when no node is selected.
    /// </summary>
    private void SetStyles()
    {
        Style lMenuStyle = Style.GetStyle("DepartementalMenu");
        if (selectedNode != null)
        {
            lMenuStyle = selectedNode.Behaviour.MainStyle;
        }

        MainMenu.GetComponent<Image>().color = lMenuStyle.GetColor(DptMenuStyle.mainMenuBgColor);
        MainMenu.Find("Logo").GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.Logo);
        MainMenu.Find("Logo/Header").GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.Header);
        MainMenu.Find("Logo/Lines/TopLine").GetComponent<Image>().color = lMenuStyle.GetColor(DptMenuStyle.mainColor);
        MainMenu.Find("Logo/Lines/BottomLine").GetComponent<Image>().color = lMenuStyle.GetColor(DptMenuStyle.secondaryColor);
        MainMenu.Find("HomeDepartement").GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.homeDptButtonBg);

        var dptHomeBtnTxt = MainMenu.Find("HomeDepartement/Text").GetComponent<Text>();
        dptHomeBtnTxt.text = lMenuStyle.GetString_LanguageDependant(DptMenuStyle.homeDptButtonText);
        // The text style is applied only when the style names one, so a plain text keeps its
        // prefab look.
        if (!string.IsNullOrEmpty(lMenuStyle.GetString(DptMenuStyle.homeDptButtonTextStyle)))
        {
            lMenuStyle.ApplyOnText(dptHomeBtnTxt);
        }
        // The Vec4 margin is read as x=left, y=top, z=right, w=bottom. offsetMax takes negated
        // values, so positive margins inset the text from the top right corner; for example, a
        // margin of (10, 5, 20, 0) gives offsetMin (10, 0) and offsetMax (-20, -5).
        var margin = lMenuStyle.GetVec4(DptMenuStyle.homeDptButtonText_margin);
        dptHomeBtnTxt.rectTransform.offsetMin = new Vector2(margin.x, margin.w); //left, bottom
        dptHomeBtnTxt.rectTransform.offsetMax = new Vector2(-margin.z, -margin.y); //right, top


        var text = MainMenu.Find("HomeTextWrapper/HomeText").GetComponent<Text>();
        text.text = lMenuStyle.GetString_LanguageDependant(DptMenuStyle.homeText);
        Style.ApplyOnText("HomeTxt", text);

        // A home text set to exactly the empty string blanks the label even when the
        // language-dependent lookup returned something; a null entry leaves the looked-up text in
        // place.
        if (lMenuStyle.GetString(DptMenuStyle.homeText) != null && lMenuStyle.GetString(DptMenuStyle.homeText) == "")
        {
            text.text = "";
        }


        transform.Find("NavigationButtons/HomeButton/Background").GetComponent<Image>().color = lMenuStyle.GetColor(DptMenuStyle.homeColorBg);
        transform.Find("NavigationButtons/HomeButton/Background/Icon").GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.home);

        transform.Find("NavigationButtons/BackButton/Background").GetComponent<Image>().color = lMenuStyle.GetColor(DptMenuStyle.backColorBg);
        transform.Find("NavigationButtons/BackButton/Background/Icon").GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.back);

        Style.ApplyOnText("HomeBackButton", transform.Find("NavigationButtons/BackButton/Text").GetComponent<Text>());
        Style.ApplyOnText("HomeBackButton", transform.Find("NavigationButtons/HomeButton/Text").GetComponent<Text>());

        ArrowSwitch.parent.GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.SwitchButton);
        ArrowSwitch.GetComponent<Image>().sprite = lMenuStyle.GetSprite(DptMenuStyle.SwitchArrow);
    }

    /// <summary>
    /// Listeners are added, not replaced, so calling this more than once would fire each handler
    /// several times per click.
    /// </summary>
    private void SetHandleClicks()
    {
        //NavigationButtons
        transform.Find("NavigationButtons/BackButton").GetComponent<Button>().onClick.AddListener(OnBackClick);
        transform.Find("NavigationButtons/HomeButton").GetComponent<Button>().onClick.AddListener(OnHomeClick);
        MainMenu.Find("HomeDepartement").GetComponent<Button>().onClick.AddListener(OnDepartementButtonClick);
    }

    /// <summary>
    /// The departement page is only reachable when the "dpt_offices" node exists and has children;
    /// otherwise the click does nothing.
    /// </summary>
    private void OnDepartementButtonClick()
    {
        DataNode lNode = DataManager.GetInstance().GetNode("dpt_offices");
        if (lNode != null && lNode.Children.Count > 0)
        {
            NavigateTo("/departement");
        }
    }

    private void OnHomeClick()
    {
        NavigateTo("/");
    }

    /// <summary>
    /// Goes up one URL level, e.g. "/a/b" becomes "/a" and "/a" becomes "" and then "/". While
    /// searching, it instead strips "/search" from the URL, e.g. "/a/search" goes back to "/a".
    /// </summary>
    private void OnBackClick()
    {
        if (isSearch)
        {
            SwitchOutSearch();
            // isSearch is still true here, so NavigateTo takes its search branch, which skips the
            // same-URL and busy checks.
            NavigateTo(CurrentUrl.Replace("/search", ""));
            navigating = true;
            return;
        }

        // LastIndexOf returns 0 for a single-level URL, giving an empty string that is mapped to
        // the root below.
        string newUrl = CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/'));

        if (string.IsNullOrEmpty(newUrl))
        {
            newUrl = "/";
        }
        NavigateTo(newUrl);
    }

    /// <summary>
    /// Toggles the panel between full and collapsed width, ignored while a navigation runs. The
    /// target width is 1000 or 308 scaled by ScreenScale, and SwitchSizeMenu recognises the full
    /// case by that exact value.
    /// </summary>
    public void OnSwitchSizeClick()
    {
        if (navigating)
        {
            return;
        }
        if (switchCoroutine != null)
        {
            StopCoroutine(switchCoroutine);
        }

        IsFullSize = !IsFullSize;
        if (IsFullSize)
        {
            StartCoroutine(SwitchSizeMenu(new Vector2(1000, 1080) * ScreenScale));
        }
        else
        {
            StartCoroutine(SwitchSizeMenu(new Vector2(308, 1080) * ScreenScale));
        }
    }

    /// <summary>
    /// Entry point for every navigation. In search mode, the request always proceeds: it clears the
    /// search UI, starts NavigatingTo and sets CurrentUrl at once. Otherwise, a request is dropped
    /// while another navigation runs or when the URL equals CurrentUrl.
    /// </summary>
    public override void NavigateTo(string url)
    {
        if (isSearch)
        {
            navigating = true;
            SwitchOutSearch();
            StartCoroutine(NavigatingTo(url));
            CurrentUrl = url;

            return;
        }

        if (!navigating && url != CurrentUrl)
        {
            navigating = true;
            // "/dpt_offices" is treated as an alias of the root, so both lead to the home layout.
            if (url == "/dpt_offices" || url == "/")
            {
                url = "/";
            }

            DataNode lNode = DataManager.GetInstance().GetNode("dpt_offices");
            // Without a populated "dpt_offices" node, "/departement" falls back to the root, the
            // same rule as OnDepartementButtonClick.
            if (lNode == null || lNode.Children.Count == 0)
            {
                if (url == "/departement")
                {
                    url = "/";
                }
            }

            StartCoroutine(NavigatingTo(url));
        }
    }

    /// <summary>
    /// Waits two seconds before unloading unused assets, so that the unload only happens after the
    /// home page has stayed in place for that long; NavigatingTo cancels it if another navigation
    /// starts sooner.
    /// </summary>
    IEnumerator FreeResources()
    {
        yield return new WaitForSeconds(2);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Runs one navigation. The breadcrumbs are updated first and awaited, then every open menu is
    /// closed in parallel, then it waits for the camera to be in Basic mode before moving it. Home
    /// gets its own layout branch and returns early; any other URL opens a menu for its node in
    /// ZoneMenu. navigating is cleared only at the end of whichever branch runs.
    /// </summary>
    IEnumerator NavigatingTo(string url)
    {
        if (freeResourcesCoroutine != null)
        {
            StopCoroutine(freeResourcesCoroutine);
        }
        StatisticModule lStat;
        // Each navigation is counted by the statistics module when that module is present,
        // including navigations to the root.
        if (BaseApplication.GetModule(out lStat))
        {
            lStat.RegisterConsultation(url);
        }

        Debug.Log("Navigating to : " + url);

        yield return StartCoroutine(UpdateBreadcrumb(url));

        List<IMenu<InfosEnum, InfosEnum>> toDelete = new List<IMenu<InfosEnum, InfosEnum>>();
        // Menus are closed in parallel without waiting; their OnClose coroutines join the
        // "DptMenu" group that the final wait loops on.
        for (int i = 0; i < mMenus.Count; i++)
        {
            toDelete.Add(mMenus[i]);
            CoroutineObject.StartCoroutineInParallel("DptMenu", mMenus[i].OnClose());

            if (mMenus[i] is IResizable)
            {
                resizableMenus.Remove(mMenus[i] as IResizable);
            }
        }
        mMenus.RemoveAll(m => toDelete.Contains(m));

        // Waits one frame at a time until the camera is back in Basic mode, because
        // Update3DObjectsVisibilityAndCam issues GoTo calls that must not overlap another camera
        // mode.
        while (BaseApplication.GetInstance().CameraMgr.Mode != CamMode.Basic)
        {
            yield return null;
        }

        // Called before CurrentUrl is updated, so inside it CurrentUrl still holds the previous
        // page.
        Update3DObjectsVisibilityAndCam(url);

        // First arrival on the root: it restores full width if the panel is collapsed, awaiting
        // that first because SwitchSizeMenu does nothing once mIsHome is set. It then runs the
        // home layout animation, which also opens the home menu.
        if (!mIsHome && url == "/")
        {
            if (!menuFullSize)
            {
                yield return StartCoroutine(SwitchSizeMenu(new Vector2(1000, 1080) * ScreenScale));
            }

            CoroutineObject.StartCoroutineInParallel("DptMenu", SwitchingToHome());
            CurrentUrl = url;

            // Loops while "DptMenu" coroutines are still running, but stops as soon as
            // mUpdatingBreadcrumbs is true.
            while (CoroutineObject.GetParallelCoroutine("DptMenu") != 0 && !mUpdatingBreadcrumbs)
            {
                yield return null;
            }

            DptFicheList.ClearSavePosition(CurrentUrl);
            isSearch = false;
            navigating = false;
            freeResourcesCoroutine = StartCoroutine(FreeResources());
            yield break;
        }
        else if (mIsHome || isSearch)
        {
            BaseApplication.GetInstance().Disp3D.HideAll();
            CoroutineObject.StartCoroutineInParallel("DptMenu", SwitchToNavigation());
        }

        isSearch = false;

        // A URL with no node gives a null node to CreateMenu; when no menu comes back, the zone
        // stays empty but CurrentUrl is still updated.
        DataNode NodeToShow = DataManager.GetInstance().GetNode(url);
        IMenu<InfosEnum, InfosEnum> lNewMenu = CreateMenu(NodeToShow, ZoneMenu, "", "default");
        if (lNewMenu != null)
        {
            mMenus.Add(lNewMenu);
            // The menu is listed before it has finished opening, so a navigation started during
            // OnOpen will still close it.
            yield return lNewMenu.OnOpen();

            if (lNewMenu is IResizable)
            {
                resizableMenus.Add(lNewMenu as IResizable);
            }
        }

        CurrentUrl = url;

        if (NodeToShow != null && snowsId.Contains(NodeToShow.Id))
        {
            BaseApplication.GetInstance().WorldMng.SetMode((int)SnowTransition.Snow);
        }
        else
        {
            BaseApplication.GetInstance().WorldMng.SetMode((int)SnowTransition.Default);
        }
        while (CoroutineObject.GetParallelCoroutine("DptMenu") != 0 && !mUpdatingBreadcrumbs)
        {
            yield return null;
        }

        DptFicheList.ClearSavePosition(CurrentUrl);

        navigating = false;
    }

    /// <summary>
    /// Moves the camera to frame the node's map object, if it has one. On a return to the root from
    /// another page or from search, it recentres on the you-are-here point instead. It then limits
    /// the 3D data shown to the node and its children.
    /// </summary>
    void Update3DObjectsVisibilityAndCam(string url)
    {
        DataNode lNode = DataManager.GetInstance().GetNode(url);
        CameraManager lCamMgr = BaseApplication.GetInstance().CameraMgr;
        if (lNode != null && lNode.MapObject != null)
        {
            lCamMgr.GoTo(lNode.MapObject.GetCamPositionToViewObject(), true, CamMode.Basic, false);
        }

        YouAreHerePOI lYouHerePoi;
        // The second GoTo is issued after the first, so on the root the you-are-here framing is
        // the camera's final target.
        if (url == "/" && (CurrentUrl != "/" || isSearch) && BaseApplication.GetModule(out lYouHerePoi))
        {
            // The target height is halfway between the lowest and highest camera altitudes; for
            // example, a minimum of 100 and a maximum of 900 give 500.
            float lNewHeight = lCamMgr.minAltitudeAboveTerrain + (lCamMgr.maxAltitude - lCamMgr.minAltitudeAboveTerrain) / 2;
            Vector3 lNewPos;
            // The view rect is switched to the full-panel rect only while computing the centred
            // position, then restored, so the current rect is unchanged and only the GoTo moves
            // the camera.
            Rect oldRect = lCamMgr.RectView;
            lCamMgr.SetRectView(mFullRect);
            lNewPos = lCamMgr.CenteringCoordsOn(lYouHerePoi.WorldCoordinates, lNewHeight);
            lCamMgr.SetRectView(oldRect);

            lCamMgr.GoTo(lNewPos, true, CamMode.Basic, true);
        }
        // A Point node is widened to its parent, so that its siblings stay visible; for example,
        // "/a/b" shows "/a" and its children. A parent that is not found leaves the Point node
        // itself in use.
        if (lNode != null && lNode.MapObject is Point)
        {
            DataNode lParentNode = DataManager.GetInstance().GetNode(url.Substring(0, url.LastIndexOf('/')));
            if (lParentNode != null)
            {
                lNode = DataManager.GetInstance().GetNode(lParentNode.Url);
            }
        }

        if (lNode != null)
        {
            BaseApplication.GetInstance().Disp3D.HideAllExcept(DataManager.GetInstance().GetNodeAndChildren(lNode.Url), null);
            BaseApplication.GetInstance().Disp3D.ShowData(lNode, true, false, null);
        }

        // On the root, everything is hidden except the "dpt_offices" node, and that node is shown
        // when it exists; when it doesn't, the list is empty and nothing stays visible.
        if (url == "/")
        {

            DataNode dpt = DataManager.GetInstance().GetNode("dpt_offices");
            List<DataNode> lNodes = new List<DataNode>();
            if (dpt != null)
            {
                lNodes.Add(dpt);
            }
            BaseApplication.GetInstance().Disp3D.HideAllExcept(lNodes, null);
            if (dpt != null)
            {
                BaseApplication.GetInstance().Disp3D.ShowData(dpt, false, false, null);
            }
        }
    }

    /// <summary>
    /// Opens the first home menu, built from "dpt_offices", or from "departement" when that node is
    /// missing or childless. The menu is listed only after OnOpen finishes.
    /// </summary>
    IEnumerator HandleHome()
    {
        DataNode lNode = DataManager.GetInstance().GetNode("dpt_offices");
        if (lNode == null || lNode.Children.Count == 0)
        {
            lNode = DataManager.GetInstance().GetNode("departement");
        }
        IMenu<InfosEnum, InfosEnum> lMenu = CreateMenu(lNode, ZoneMenu, "DptFirstMenuSelection", "default");
        if (lMenu != null)
        {
            yield return lMenu.OnOpen();
            mMenus.Add(lMenu);
        }
    }

    /// <summary>
    /// Enters search mode by appending "/search" to CurrentUrl, e.g. "/a" becomes "/a/search",
    /// which OnBackClick strips off again. The animation is started directly on CoroutineObject
    /// rather than in the "DptMenu" group.
    /// </summary>
    public void SwitchSearch()
    {
        mIsHome = false;
        navigating = false;
        isSearch = true;
        CurrentUrl += "/search";
        CoroutineObject.GetInstance().StartCoroutine(SwitchingToSearch());
    }

    /// <summary>
    /// Clears the search UI only; it does not reset isSearch, which NavigatingTo does once the next
    /// navigation runs.
    /// </summary>
    public void SwitchOutSearch()
    {
        FindObjectOfType<SearchEngineController>().CloseKB();
        FindObjectOfType<SearchEngineController>().ClearItems();
        FindObjectOfType<SearchEngineController>().inField.text = "";
    }

    /// <summary>
    /// Returns the panels to the navigation layout after a search without starting any navigation
    /// itself.
    /// </summary>
    public void SwitchOnNavigateAfterSearch()
    {
        FindObjectOfType<SearchEngineController>().CloseKB();
        CoroutineObject.GetInstance().StartCoroutine(SwitchToNavigation());
    }

    /// <summary>
    /// True while UpdateBreadcrumb runs; the wait loops in NavigatingTo stop early while it is set.
    /// </summary>
    private bool mUpdatingBreadcrumbs = false;
    /// <summary>
    /// Updates the breadcrumb bar to match pUrl in two phases. Crumbs outside the new path are
    /// closed and the rest are resized, then new crumbs are created for prefixes that have none.
    /// Each phase waits for the "DptMenu" group and rebuilds the layout every frame, so that the
    /// bar follows the animations.
    /// </summary>
    IEnumerator UpdateBreadcrumb(string pUrl)
    {
        mUpdatingBreadcrumbs = true;

        // Builds cumulative prefixes while skipping empty segments. For example, "/a/b" splits
        // into "", "a", "b" and gives "/a" and "/a/b", while "/" gives no prefixes, so every crumb
        // is removed.
        string[] split = pUrl.Split(new char[] { '/' }, StringSplitOptions.None);
        string current = "";
        List<string> newUrls = new List<string>();
        for (int i = 0; i < split.Length; i++)
        {
            if (!string.IsNullOrEmpty(split[i]))
            {
                current += "/" + split[i];
                newUrls.Add(current);
            }
        }

        List<string> lToRemove = new List<string>();
        // Removals are collected first because the dictionary cannot be changed while its keys are
        // being enumerated.
        foreach (string lCrumb in mBreadcrumbs.Keys)
        {
            if (!newUrls.Contains(lCrumb))
            {
                lToRemove.Add(lCrumb);
            }
        }

        for (int i = 0; i < lToRemove.Count; i++)
        {
            IMenu<InfosEnum, InfosEnum> lMenu = mBreadcrumbs[lToRemove[i]];
            mBreadcrumbs.Remove(lToRemove[i]);
            CoroutineObject.StartCoroutineInParallel("DptMenu", lMenu.OnClose());
        }

        UpdateBreacrumbsSize(pUrl);

        while (CoroutineObject.GetParallelCoroutine("DptMenu") != 0)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(BreadcrumbZone);
            yield return null;
        }

        for (int i = 0; i < newUrls.Count; i++)
        {
            if (!mBreadcrumbs.ContainsKey(newUrls[i]))
            {
                // Prefixes that do not resolve to a node get no crumb, so the bar can have fewer
                // entries than URL levels.
                DataNode lNode = DataManager.GetInstance().GetNode(newUrls[i]);
                if (lNode != null)
                {
                    IMenu<InfosEnum, InfosEnum> lMenu = CreateBreadcrumb(lNode, BreadcrumbZone);
                    if (lMenu != null)
                    {
                        mBreadcrumbs.Add(newUrls[i], lMenu);
                        CoroutineObject.StartCoroutineInParallel("DptMenu", lMenu.OnOpen());

                        if (lMenu.RectTr.GetComponent<Button>() != null)
                        {
                            // lNode is declared inside the loop body, so each lambda captures its
                            // own node and each crumb navigates to its own URL.
                            lMenu.RectTr.GetComponent<Button>().onClick.AddListener(
                              () => NavigateTo(lNode.Url)
                            );
                        }
                    }
                }
            }
        }


        while (CoroutineObject.GetParallelCoroutine("DptMenu") != 0)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(BreadcrumbZone);
            yield return null;
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(BreadcrumbZone);
        mUpdatingBreadcrumbs = false;
    }

    /// <summary>
    /// Sets the target size of each resizable crumb: 57x90 when the panel is full and 0x90 when it
    /// is collapsed. The crumb for pUrl gets 100 wide, 90 high when full and -90 when collapsed.
    /// When the current node's breadcrumb template is "NoBreadcrumb", its parent crumb gets that
    /// size instead; for example, for "/a/b" that is "/a". Sizes are scaled by ScreenScale and
    /// animate over 0.15 s.
    /// </summary>
    void UpdateBreacrumbsSize(string pUrl)
    {
        DataNode lWrappedNode = DataManager.GetInstance().GetNode(pUrl);
        foreach (string lCrumb in mBreadcrumbs.Keys)
        {
            if (mBreadcrumbs[lCrumb] is IResizable)
            {
                Vector2 lSize = new Vector2(57, 90);
                if (!menuFullSize)
                {
                    lSize = new Vector2(0, 90);
                }
                if (lCrumb == pUrl || lWrappedNode.Behaviour.BreadcrumbTemplate == "NoBreadcrumb" && lCrumb == pUrl.Substring(0, pUrl.LastIndexOf('/')))
                {
                    lSize = new Vector2(100, menuFullSize ? 90 : -90);

                }
                CoroutineObject.StartCoroutineInParallel("DptMenu", (mBreadcrumbs[lCrumb] as IResizable).Resize(lSize * ScreenScale, 0.15f));
            }
        }
    }

    /// <summary>
    /// Instantiates the node's BreadcrumbTemplate as an IMenu and initialises it under the given
    /// parent with the node's breadcrumb style. It returns null when no such object could be
    /// created.
    /// </summary>
    IMenu<InfosEnum, InfosEnum> CreateBreadcrumb(DataNode lNode, Transform pParent)
    {
        GameObject lNewGO;
        IMenu<InfosEnum, InfosEnum> lBreadcrumbMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.BreadcrumbTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lNewGO);
        if (lBreadcrumbMenu == null)
        {
            return null;
        }
        lBreadcrumbMenu.Init(lNode, pParent, lNode.Behaviour.BreadcrumbStyle);
        return lBreadcrumbMenu;
    }

    /// <summary>
    /// Animates the compass module's display rect to match the panel width, and does nothing when
    /// that module is absent. The full panel leaves the compass 920 wide starting at x 1000, and
    /// the collapsed panel leaves it 1612 wide starting at x 308.
    /// </summary>
    IEnumerator SwitchCompass(bool fullSize, float animDuration)
    {
        DynamicCompassModule lMod;
        if (!BaseApplication.GetModule(out lMod))
        {
            yield break;
        }
        Rect lFrom = lMod.displayRect;
        float currentTime = 0;
        float startTime = Time.time;
        Rect to = new Rect(1000, 0, 920, 75);
        if (!fullSize)
        {
            to = new Rect(308, 0, 1612, 75);
        }
        // The time fraction can pass 1 on the last frame; Mathf.Lerp clamps it, and the final
        // SetGeometry puts the rect exactly on the target.
        while (currentTime <= 1)
        {
            currentTime = (Time.time - startTime) / animDuration;

            Rect lTmp = new Rect();
            lTmp.x = Mathf.Lerp(lFrom.x, to.x, currentTime);
            lTmp.y = Mathf.Lerp(lFrom.y, to.y, currentTime);
            lTmp.width = Mathf.Lerp(lFrom.width, to.width, currentTime);
            lTmp.height = Mathf.Lerp(lFrom.height, to.height, currentTime);
            lMod.SetGeometry(lTmp);

            yield return null;
        }

        lMod.SetGeometry(to);
    }

    /// <summary>
    /// Sets mIsHome and clears navigating before animating, then opens the home menu. Because this
    /// runs inside the "DptMenu" group, the wait in NavigatingTo also covers the opening of that
    /// menu.
    /// </summary>
    IEnumerator SwitchingToHome()
    {
        mIsHome = true;
        navigating = false;

        UIAnim_Group lHomeAnimation = new UIAnim_Group();
        lHomeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform,
            new Vector3(784, 130, 0) * ScreenScale));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu.Find("Logo") as RectTransform,
            new Vector2(1000, 130) * ScreenScale, affectParent: true));

        // The logo becomes opaque and its header transparent, the reverse of the search and
        // navigation layouts.
        lHomeAnimation.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo") as RectTransform, cAnimDuration, new Color(1, 1, 1, 1)));
        lHomeAnimation.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo/Header") as RectTransform, cAnimDuration, new Color(1, 1, 1, 0)));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeAlphaGroup(cAnimDuration, MainMenu.Find("ResizeMenuButton") as RectTransform, 0));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, ZoneMenu,
            new Vector2(1000, 530) * ScreenScale, affectParent: true));
        lHomeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, ZoneMenu,
            new Vector3(0, -250, 0) * ScreenScale));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchZone,
            new Vector2(1000, 75) * ScreenScale, affectParent: true));
        lHomeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchZone,
            new Vector3(0, -160, 0) * ScreenScale));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone,
            new Vector2(1000, 0) * ScreenScale, affectParent: true));
        lHomeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, BreadcrumbZone,
            new Vector3(0, -28, 0) * ScreenScale));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchZone,
            new Vector2(1000, 75) * ScreenScale, affectParent: true));
        lHomeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchZone,
            new Vector3(0, -160, 0) * ScreenScale));

        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchList,
            new Vector2(1000, 75) * ScreenScale, affectParent: true));
        lHomeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchList,
            new Vector3(0, -1080, 0) * ScreenScale));

        // The home button and home text are brought back to 300 and 75 high; these two targets are
        // not multiplied by ScreenScale.
        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, HomeDepartement,
            new Vector2(0, 300), InterpolationType.Lerp, 0f, false, true));
        lHomeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, HomeTextWrapper,
            new Vector2(0, 75), InterpolationType.Lerp, 0f, false, true));


        yield return lHomeAnimation.DoAnimation();

        yield return HandleHome();
    }

    /// <summary>
    /// Switches to the search layout. It fades out the first child of ZoneMenu, shrinks the zone
    /// and moves it out of view, and grows SearchList to 850 high under the search field.
    /// </summary>
    IEnumerator SwitchingToSearch()
    {
        isSearch = true;

        UIAnim_Group lSearchAnimation = new UIAnim_Group();
        if (ZoneMenu.GetChild(0).gameObject != null)
        {
            lSearchAnimation.AddAnimation(new UIAnim_ChangeAlphaGroup(cAnimDuration, ZoneMenu.GetChild(0) as RectTransform, 0));
        }

        navigating = false;

        isSearch = true;
        mIsHome = false;

        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform,
                    new Vector3(784, 0, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu.Find("Logo") as RectTransform,
            new Vector2(1000, 130) * ScreenScale, affectParent: true));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo") as RectTransform, cAnimDuration, new Color(1, 1, 1, 0)));
        lSearchAnimation.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo/Header") as RectTransform, cAnimDuration, new Color(1, 1, 1, 1)));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeAlphaGroup(cAnimDuration, MainMenu.Find("ResizeMenuButton") as RectTransform, 0));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, ZoneMenu,
            new Vector2(1000, 0) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, ZoneMenu,
            new Vector3(0, -2000, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone,
            new Vector2(1000, 90) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, BreadcrumbZone,
            new Vector3(0, -585, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, HomeDepartement,
            new Vector2(0, 0), InterpolationType.Lerp, 0f, false, true));
        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, HomeTextWrapper,
            new Vector2(0, 0), InterpolationType.Lerp, 0f, false, true));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchList,
            new Vector2(1000, 850) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchList,
            new Vector3(0, -230, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchZone,
            new Vector2(1000, 75) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchZone,
            new Vector3(0, -160, 0) * ScreenScale));

        yield return lSearchAnimation.DoAnimation();
    }

    /// <summary>
    /// Switches to the navigation layout. It shows the resize button again, gives ZoneMenu 835 of
    /// height, collapses SearchList and hides the home button and text. The search field shrinks to
    /// 210 wide at an x offset of 445.
    /// </summary>
    IEnumerator SwitchToNavigation()
    {
        mIsHome = false;

        UIAnim_Group lSearchAnimation = new UIAnim_Group();
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform,
                    new Vector3(784, 0, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu.Find("Logo") as RectTransform,
            new Vector2(1000, 130) * ScreenScale, affectParent: true));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo") as RectTransform, cAnimDuration, new Color(1, 1, 1, 0)));
        lSearchAnimation.AddAnimation(new UIAnim_ChangeColor(MainMenu.Find("Logo/Header") as RectTransform, cAnimDuration, new Color(1, 1, 1, 1)));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeAlphaGroup(cAnimDuration, MainMenu.Find("ResizeMenuButton") as RectTransform, 1));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, ZoneMenu,
            new Vector2(1000, 835) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, ZoneMenu,
            new Vector3(0, -245, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone,
            new Vector2(1000, 90) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, BreadcrumbZone,
            new Vector3(0, 340, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, HomeDepartement,
            new Vector2(0, 0), InterpolationType.Lerp, 0f, false, true));
        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, HomeTextWrapper,
            new Vector2(0, 0), InterpolationType.Lerp, 0f, false, true));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchList,
            new Vector2(1000, 0) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchList,
            new Vector3(0, -1080, 0) * ScreenScale));

        lSearchAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchZone,
            new Vector2(210, 75) * ScreenScale, affectParent: true));
        lSearchAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchZone,
            new Vector3(445, -160, 0) * ScreenScale));

        yield return lSearchAnimation.DoAnimation();
    }

    /// <summary>
    /// Animates the panel to the target width, together with the compass, the navigation buttons,
    /// the breadcrumb and search areas, the camera view rect and every resizable menu. It does
    /// nothing while the home layout is shown. The full case is detected by comparing the width to
    /// exactly 1000 * ScreenScale, which matches the values passed by OnSwitchSizeClick and
    /// NavigatingTo.
    /// </summary>
    IEnumerator SwitchSizeMenu(Vector2 target)
    {
        bool isFull = target.x == 1000 * ScreenScale;

        if (mIsHome)
        {
            yield break;
        }

        UIAnim_Group lResizeAnimation = new UIAnim_Group();
        lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, MainMenu, target, affectParent: true));
        lResizeAnimation.AddAnimation(new UIAnim_CallCoroutine(SwitchCompass(isFull, cAnimDuration)));

        if (isFull)
        {
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform,
                new Vector3(784, 0, 0) * ScreenScale));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/HomeButton") as RectTransform,
                new Vector3(0, -30, 0) * ScreenScale));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/BackButton") as RectTransform,
                new Vector3(0, 30, 0) * ScreenScale));
            lResizeAnimation.AddAnimation(new UIAnim_ChangeOffsets(cAnimDuration, MainMenu.Find("Logo/Header") as RectTransform,
                new Vector2(0, 0), new Vector2(-216, 0)));
            lResizeAnimation.AddAnimation(new UIAnim_Rotation(cAnimDuration, ArrowSwitch, new Vector3(0, 0, 0)));

            lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone, new Vector2(1000, 90) * ScreenScale, affectParent: true));

            //Fermeture du champ de recherche et ses resultats
            lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchList, new Vector2(1000, 0) * ScreenScale, affectParent: true));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchList, new Vector3(0, -1080, 0) * ScreenScale));

            lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchZone, new Vector2(210, 75) * ScreenScale, affectParent: true));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchZone, new Vector3(445, -160, 0) * ScreenScale));

            // The camera view rect is lerped inside the same group, so the 3D view widens or
            // narrows together with the panel.
            lResizeAnimation.AddAnimation(new UIAnim_CallCoroutine(SwitchRectView(mFullRect, cAnimDuration)));
        }
        else
        {
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons") as RectTransform,
                new Vector3(5, -65, 0) * ScreenScale));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/HomeButton") as RectTransform,
            new Vector3(0, 30, 0) * ScreenScale));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, transform.Find("NavigationButtons/BackButton") as RectTransform,
                new Vector3(150, 30, 0) * ScreenScale));
            lResizeAnimation.AddAnimation(new UIAnim_ChangeOffsets(cAnimDuration, MainMenu.Find("Logo/Header") as RectTransform,
                new Vector2(0, 60), new Vector2(0, 0)));
            lResizeAnimation.AddAnimation(new UIAnim_Rotation(cAnimDuration, ArrowSwitch, new Vector3(0, 0, 180)));

            lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, BreadcrumbZone, new Vector2(308, 90) * ScreenScale, affectParent: true));

            //Fermeture du champ de recherche et ses resultats
            lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchZone, new Vector2(0, 0) * ScreenScale, affectParent: true));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchZone, new Vector3(0, -160, 0) * ScreenScale));

            lResizeAnimation.AddAnimation(new UIAnim_ChangeSize(cAnimDuration, SearchList, new Vector2(0, 0) * ScreenScale, affectParent: true));
            lResizeAnimation.AddAnimation(new UIAnim_GoToPosition(cAnimDuration, SearchList, new Vector3(0, -28, 0) * ScreenScale));

            lResizeAnimation.AddAnimation(new UIAnim_CallCoroutine(SwitchRectView(mLittleRect, cAnimDuration)));
        }
        // The group and the per-menu resizes all run in parallel; the loop at the end waits for
        // all of them.
        CoroutineObject.StartCoroutineInParallel("DptMenu", lResizeAnimation.DoAnimation());
        for (int i = 0; i < resizableMenus.Count; i++)
        {
            CoroutineObject.StartCoroutineInParallel("DptMenu", resizableMenus[i].Resize(target, cAnimDuration));
        }

        // The state flags are updated before waiting, so UpdateBreacrumbsSize below already sizes
        // crumbs for the new width.
        menuFullSize = target.x == 1000 * ScreenScale;
        IsFullSize = menuFullSize;

        UpdateBreacrumbsSize(CurrentUrl);

        while (CoroutineObject.GetParallelCoroutine("DptMenu") != 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Lerps the camera view rect from its current value to the target over animDuration seconds,
    /// then sets the target exactly, since the clamped fraction may stop short on the last frame.
    /// </summary>
    private IEnumerator SwitchRectView(Rect target, float animDuration)
    {
        CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
        float start_time = Time.time;
        float currentTime = 0;
        Rect origin = lCam.RectView;
        Rect lDynamicRect = origin;
        while (currentTime <= 1)
        {
            currentTime = (Time.time - start_time) / animDuration;
            lDynamicRect.x = Mathf.Lerp(origin.x, target.x, currentTime);
            lDynamicRect.y = Mathf.Lerp(origin.y, target.y, currentTime);
            lDynamicRect.height = Mathf.Lerp(origin.height, target.height, currentTime);
            lDynamicRect.width = Mathf.Lerp(origin.width, target.width, currentTime);
            lCam.SetRectView(lDynamicRect);
            yield return null;
        }
        lCam.SetRectView(target);
    }

    /// <summary>
    /// Refreshes the language-dependent texts from the "DepartementalMenu" style only, even when a
    /// selected node's style was applied by SetStyles. It uses the same empty-string rule for the
    /// home text.
    /// </summary>
    public override void UpdateLanguage()
    {
        Style lMenuStyle = Style.GetStyle("DepartementalMenu");

        var dptHomeBtnTxt = MainMenu.Find("HomeDepartement/Text").GetComponent<Text>();
        dptHomeBtnTxt.text = lMenuStyle.GetString_LanguageDependant(DptMenuStyle.homeDptButtonText);

        var text = MainMenu.Find("HomeTextWrapper/HomeText").GetComponent<Text>();
        text.text = lMenuStyle.GetString_LanguageDependant(DptMenuStyle.homeText);

        if (lMenuStyle.GetString(DptMenuStyle.homeText) != null && lMenuStyle.GetString(DptMenuStyle.homeText) == "")
        {
            text.text = "";
        }
    }
}
