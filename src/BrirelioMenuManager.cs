/*
 * Drives menu navigation over a tree of DataNodes rooted at "/home". NavigateTo blocks re-entry,
 * then the NavigatingTo coroutine resolves "Back", "/" and redirects, builds one animation group
 * that closes and opens menus (ClassicNav for ordinary nodes, PopupNav for popup nodes), runs it,
 * then calls Select with the node on every open menu and recolours the nav bar. The shared state
 * is the history stack, the open-menu list, the breadcrumb list and the nodes shown as secondary
 * on the 3D map. Setup publishes the single static instance that the static helpers read, so it
 * must run before them. A language picker expands and collapses through size animations.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static InfosEnum;

public class BrirelioMenuManager : MenuManager
{  
    #region variables
    public Image NavBar;
    public Image LogoImage;
    public UnityEngine.UI.Button Back;
    public UnityEngine.UI.Button Home;
    public RectTransform MenuPart;
    public RectTransform BreadcrumbPart;

    /// <summary>
    /// URLs pushed by ClassicNav only; popup navigations add an entry only when they go through
    /// ClassicNav for their parent.
    /// </summary>
    private Stack<string> mNavigationHistory = new Stack<string>();
    private List<IMenu<InfosEnum, InfosEnum>> mCurrentMenus = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Nodes named by the parent's menusToDisplayOnMap module and shown on the 3D map; rebuilt by
    /// ManageSecondaryDisplay3D.
    /// </summary>
    private List<DataNode> mSecondaryDisplay = new();
    /// <summary>
    /// Set by NavigateTo and cleared on every exit path of NavigatingTo; while it is true, further
    /// NavigateTo calls are dropped.
    /// </summary>
    private bool mIsNavigating = false;
    private List<IMenu<InfosEnum, InfosEnum>> mBreadcrumbs = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Filled by PrepareBreadcrumb and consumed by AnimateBreadcrumbs, so the two must run in that
    /// order within one navigation.
    /// </summary>
    private List<IMenu<InfosEnum, InfosEnum>> breadcrumbToClose = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Set in Setup; every static member reads the manager's state through it.
    /// </summary>
    private static BrirelioMenuManager mInstance;

    private Style currentStyle;

    public RectTransform LanguageMenu;
    private RectTransform LanguageMask;
    private Button InvisibleButton;
    /// <summary>
    /// Maps each language button to the language code it selects.
    /// </summary>
    private Dictionary<Button, string> LanguageByButton = new();
    /// <summary>
    /// The running open or close animation of the language menu; it is stopped before a new one
    /// starts so two size animations never run at once.
    /// </summary>
    private Coroutine languageCoroutine;
    #endregion

    #region element dispo
    /// <summary>
    /// Returns true when no manager exists yet, when the node is a secondary node or a direct child
    /// of one, or whenever any open menu is a WelvavioAroundMe, whatever the node. Example: with
    /// secondary [A], a child of A gives true and a grandchild of A gives false, unless an
    /// around-me menu is open.
    /// </summary>
    public static bool IsSecondaryElement(DataNode lNode)
    {
        if (mInstance == null) return true;
        bool lResult = mInstance.mSecondaryDisplay.Contains(lNode);
        for (int i = 0; i < mInstance.mSecondaryDisplay.Count; i++)
        {
            lResult |= mInstance.mSecondaryDisplay[i].Children.Contains(lNode);
        }
        for (int i = 0; i < mInstance.mCurrentMenus.Count; i++)
        {
            if (mInstance.mCurrentMenus[i] is WelvavioAroundMe) lResult = true;
        }
        return lResult;
    }
    #endregion

    #region overMenuManager

    /// <summary>
    /// Drops a menu from the open list with no animation and no change to history or CurrentUrl.
    /// </summary>
    public static void MenuCloseWithoutNavigation(IMenu<InfosEnum, InfosEnum> menu)
    {
        if (mInstance != null && mInstance.mCurrentMenus != null)
        {
            mInstance.mCurrentMenus.Remove(menu);
        }
    }

    /// <summary>
    /// Returns, without running it, a 0.3 s group that slides the breadcrumbs, the menu, the logo
    /// and the "NavButtons" child to fixed off-screen positions; ShowElementsForSimulation returns
    /// the matching group that brings them back. The caller must run DoAnimation.
    /// </summary>
    public static UIAnimation HideElementsForSimulation()
    {
        UIAnim_Group group = new UIAnim_Group(false);
        float duration = .3f;
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.BreadcrumbPart, new Vector3(240, -58, 0), InterpolationType.Lerp));
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.MenuPart, new Vector3(240, -270, 0), InterpolationType.Lerp));
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.LogoImage.rectTransform, new Vector3(0, -320, 0), InterpolationType.Lerp));
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.transform.Find("NavButtons") as RectTransform, new Vector3(-90, 0, 0), InterpolationType.Lerp));
        return group;
    }

    public static UIAnimation ShowElementsForSimulation()
    {
        UIAnim_Group group = new UIAnim_Group(false);
        float duration = .3f;
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.BreadcrumbPart, new Vector3(240, 270, 0), InterpolationType.Lerp));
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.MenuPart, new Vector3(240, 0, 0), InterpolationType.Lerp));
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.LogoImage.rectTransform, new Vector3(0, 0, 0), InterpolationType.Lerp));
        group.AddAnimation(new UIAnim_GoToPosition(duration, mInstance.transform.Find("NavButtons") as RectTransform, new Vector3(0, 0, 0), InterpolationType.Lerp));
        return group;
    }

    /// <summary>
    /// Walks up the parents until it reaches the parent "home", then returns the index of that
    /// top-level ancestor among home's children. Example: with home → [Mobility, Tourism], a node
    /// under Tourism/x gives 1. It returns -1 when the walk runs out of parents without meeting
    /// home.
    /// </summary>
    public static int GetSideIndex(DataNode data)
    {
        DataNode home = DataManager.GetInstance().GetNode("home");
        DataNode parent = DataManager.GetInstance().GetParentNode(data);
        int index = -1;
        while (parent != null)
        {
            if (parent == home)
            {
                index = home.Children.IndexOf(data);
                break;
            }
            data = parent;
            parent = DataManager.GetInstance().GetParentNode(data);
        }
        return index;
    }

    public static int GetSideIndex(string url)
    {
        return GetSideIndex(DataManager.GetInstance().GetNode(url));
    }

    /// <summary>
    /// Must run before any static helper, because it sets mInstance.
    /// </summary>
    public override void Setup()
    {
        mInstance = this;
        CurrentUrl = "";
        HomeArbo = "/home";
        SetButtons();
        currentStyle = Style.GetStyle("BrirelioMenu");
        SetLanguageMenu();
    }

    /// <summary>
    /// Drops the request while a navigation is running or when url already equals CurrentUrl; no
    /// request is queued.
    /// </summary>
    public override void NavigateTo(string url)
    {
        if (mIsNavigating || url == CurrentUrl)
        {
            Debug.Log("Navigtation en cours");
            return;
        }
        mIsNavigating = true;
        StartCoroutine(NavigatingTo(url));
    }

    private IEnumerator NavigatingTo(string url)
    {
        FakeKeyboard.Instance.Hide();
        // Pops the current entry, then the previous one, which becomes the target; ClassicNav
        // pushes it again. Example: [/home, /home/a, /home/a/b] targets /home/a and leaves [/home,
        // /home/a]. With one entry or none, the navigation ends here.
        if (url == "Back" && mNavigationHistory.Count > 1)
        {
            mNavigationHistory.Pop();
            url = mNavigationHistory.Pop();
        }
        else if (url == "Back")
        {
            mIsNavigating = false;
            yield break;
        }
        Vector3 langageMenuPos = Vector3.zero;
        // "/" comes from the Home button. It becomes "/home", clears the history, unloads assets,
        // hides all 3D data and, if a YouAreHerePOI exists, recentres the camera at an altitude
        // halfway between the terrain minimum and the maximum (min 100, max 500 → 300). The
        // language menu stays at y 0 for "/" and "/home" and drops to y -100 for every other URL.
        if(url == "/")
        {
            url = "/home";
            mNavigationHistory.Clear();
            Resources.UnloadUnusedAssets();
            BaseApplication.GetInstance().Disp3D.HideAll();
            CameraManager cam = BaseApplication.GetInstance().CameraMgr;

            if (BaseApplication.GetModule(out YouAreHerePOI YouAreHere))
            {
                float lNewAltitude = cam.minAltitudeAboveTerrain + (cam.maxAltitude - cam.minAltitudeAboveTerrain) / 2;
                Vector3 toPos = cam.CenteringCoordsOn(YouAreHere.WorldCoordinates, lNewAltitude);
                cam.GoTo(toPos, true, CamMode.Basic, true);
            }
        }
        else if(url != "/home") langageMenuPos = new Vector3(0, -100, 0);

        Debug.Log("Navigate to : " + url);

        // The visit is recorded before the node lookup, so URLs that resolve to no node are
        // counted too.
        if (BaseApplication.GetModule(out StatisticModule stats))
        {
            stats.RegisterConsultation(url);
        }

        NextUrl = url;
        DataNode lNode = DataManager.GetInstance().GetNode(url);
        if (lNode == null)
        {
            mIsNavigating = false;
            yield break;
        }

        // A non-empty "redirect" module that resolves to a node restarts navigation on that node
        // through the DataNode overload. The flag is cleared first so that call is not dropped. A
        // redirect that resolves to no node falls through to the original node.
        if(lNode != null && !string.IsNullOrEmpty((string)lNode.ModulesNode["redirect"]))
        {
            string newUrl = lNode.ModulesNode["redirect"];
            DataNode redirectNode = DataManager.GetInstance().GetNode(newUrl);
            if (redirectNode != null)
            {
                mIsNavigating = false;
                NavigateTo(redirectNode);
                yield break;
            }
        }

        UIAnim_Group lGlobalAnimation = new UIAnim_Group(false);

        // The language menu's slide joins the same group, so it moves alongside the menu changes.
        lGlobalAnimation.AddAnimation(new UIAnim_GoToPosition(.2f, LanguageMenu, langageMenuPos, InterpolationType.Lerp));

        if (IsPopupMenu(lNode))
        {
            lGlobalAnimation.AddAnimation(PopupNav(lNode));
        }
        else
        {
            lGlobalAnimation.AddAnimation(ClassicNav(lNode));
        }
        // Keeps the language menu last among its siblings so it is drawn above them. This is
        // repeated after the animation because menus open meanwhile.
        LanguageMenu.SetAsLastSibling();

        // ClassicNav sets CurrentUrl to the node's Url, so this holds after a classic navigation.
        // PopupNav leaves CurrentUrl unchanged or sets it to the parent's URL, so popups do not
        // rebuild breadcrumbs. PrepareBreadcrumb is awaited in full before the animation is built.
        if (CurrentUrl == url)
        {
            yield return PrepareBreadcrumb(url);
            lGlobalAnimation.AddAnimation(AnimateBreadcrumbs());
        }

        // When any open menu is a WelvavioFicheItinerary, the breadcrumb and menu parts are
        // hidden; otherwise they are shown again.
        bool isAnItinerary = false;
        for(int i = 0; i < mCurrentMenus.Count; i++)
        {
            isAnItinerary |= mCurrentMenus[i] is WelvavioFicheItinerary;
        }
        if (isAnItinerary)
        {
            BreadcrumbPart.gameObject.SetActive(false);
            MenuPart.gameObject.SetActive(false);
        }
        else
        {
            BreadcrumbPart.gameObject.SetActive(true);
            MenuPart.gameObject.SetActive(true);
        }

        Debug.Log("start animation globale");
        // Select is called on every open menu only after the whole group finishes, so newly opened
        // menus receive the node too.
        yield return lGlobalAnimation.DoAnimation();
        for (int i = 0; i < mCurrentMenus.Count; i++)
        {
            mCurrentMenus[i].Select(lNode);
        }
        LanguageMenu.SetAsLastSibling();

        Debug.Log("fin de navigation");
        mIsNavigating = false;
        UpdateStyle(lNode);

    }

    /// <summary>
    /// Side index 0 gets the Mobilite colour and logo; any other value, including -1, gets the
    /// Tourisme ones.
    /// </summary>
    private void UpdateStyle(DataNode pNode)
    {
        if(GetSideIndex(pNode) == 0)
        {
            NavBar.color = currentStyle.GetColor(BrirelioMenuStyle.MobiliteColor);
            LogoImage.sprite = currentStyle.GetSprite(BrirelioMenuStyle.MobiliteLogo);
        }
        else
        {
            NavBar.color = currentStyle.GetColor(BrirelioMenuStyle.TourismeColor);
            LogoImage.sprite = currentStyle.GetSprite(BrirelioMenuStyle.TourismeLogo);
        }
    }

    /// <summary>
    /// Pushes the URL, refreshes the secondary map display from the node's parent, and queues
    /// OnClose for each open menu that shows another node. It removes those menus from the list at
    /// once, though their closing animation runs later. It then creates a menu in MenuPart unless
    /// one already shows this node. CurrentUrl changes immediately and the returned group has not
    /// started.
    /// </summary>
    private UIAnimation ClassicNav(DataNode pNode)
    {
        Debug.Log("Add : " + pNode.Url);
        mNavigationHistory.Push(pNode.Url);
        
        ManageSecondaryDisplay3D(pNode);

        UIAnim_Group lGlobalAnimation = new UIAnim_Group(false);
        //fermer ancien menu
        List<IMenu<InfosEnum, InfosEnum>> lMenuToRemove = new();
        bool isNodeAlreadyOpen = false;
        for (int i = 0; i < mCurrentMenus.Count; i++)
        {
            if (mCurrentMenus[i].CurrentData != pNode)
            {
                lGlobalAnimation.AddAnimation(new UIAnim_CallCoroutine(mCurrentMenus[i].OnClose(), false));
                lMenuToRemove.Add(mCurrentMenus[i]);
            }
            else isNodeAlreadyOpen = true;
        }
        // Removal happens in a second pass because removing inside the first loop would shift the
        // indices and skip menus.
        for (int i = 0; i < lMenuToRemove.Count; i++)
        {
            mCurrentMenus.Remove(lMenuToRemove[i]);
        }

        //ouvrir le menu
        if (pNode != null && !isNodeAlreadyOpen)
        {
            var menu = CreateMenu(pNode, MenuPart, "", "default");
            if (menu != null)
            {
                mCurrentMenus.Add(menu);
                lGlobalAnimation.AddAnimation(new UIAnim_CallCoroutine(menu.OnOpen(), false));
            }
        } 
        CurrentUrl = pNode.Url;

        return lGlobalAnimation;
    }

    /// <summary>
    /// Hides the current secondary nodes, then shows the nodes whose URLs are listed in
    /// menusToDisplayOnMap of the given node's parent. Example: for /home/a/b, whose parent /home/a
    /// lists ["/home/x", "/home/y"], those two nodes are shown. With no parent, the list stays
    /// empty.
    /// </summary>
    private void ManageSecondaryDisplay3D(DataNode pNode)
    {
        Displayer3D disp = BaseApplication.GetInstance().Disp3D;
        for (int i = 0; i < mSecondaryDisplay.Count; i++)
        {
            disp.HideData(mSecondaryDisplay[i], true);
        }
        mSecondaryDisplay.Clear();
        pNode = DataManager.GetInstance().GetParentNode(pNode);
        if (pNode == null) return;
        JSONNode lUrls = pNode.ModulesNode[ModulesInfos.menusToDisplayOnMap.Value];
        if (lUrls != null)
        {
            for (int i = 0; i < lUrls.Count; i++)
            {
                mSecondaryDisplay.Add(DataManager.GetInstance().GetNode(lUrls[i]));
                disp.ShowData(mSecondaryDisplay[i], true, false);
            }
        }
    }

    /// <summary>
    /// Returns an empty group when the node is already open. If the parent is not current, not
    /// secondary, not a popup, and no around-me menu is open, the parent is first opened through
    /// ClassicNav so the popup sits over its parent's menu. Otherwise, when the parent is not
    /// secondary, only the map display is refreshed. Then the node is selected in the parent's menu
    /// when that menu is open, sibling popups are closed, and a new menu is created for the node.
    /// </summary>
    private UIAnimation PopupNav(DataNode lNode)
    {
        DataNode lParentNode = DataManager.GetInstance().GetParentNode(lNode);

        UIAnim_Group lGlobalAnimation = new UIAnim_Group(false);
        IMenu<InfosEnum, InfosEnum> parentMenu = null;
        bool isArroundMe = false;

        for (int i = 0; i < mCurrentMenus.Count; i++)
        {
            if (mCurrentMenus[i].CurrentData == lNode)
            {
                return lGlobalAnimation;
            }

            if (mCurrentMenus[i].CurrentData == lParentNode) parentMenu = mCurrentMenus[i];
            isArroundMe |= mCurrentMenus[i] is WelvavioAroundMe;
        }

        if (lParentNode != null && CurrentUrl != lParentNode.Url && !mSecondaryDisplay.Contains(lParentNode) && !IsPopupMenu(lParentNode) && !isArroundMe)
        {
            lGlobalAnimation.AddAnimation(ClassicNav(lParentNode));
        }
        else if (!mSecondaryDisplay.Contains(lParentNode))
        {
            ManageSecondaryDisplay3D(lNode);
        }

        if (parentMenu != null)
        {
            lGlobalAnimation.AddAnimation(new UIAnim_CallAction(() => { parentMenu.Select(lNode); }, false));
        }

        if (lNode != null)
        {
            if (!mSecondaryDisplay.Contains(lParentNode))
            {
                // The index only records whether any sibling matched; RemoveAll then removes every
                // menu that shows a child of the same parent.
                int lIndexToRemove = -1;
                for (int i = 0; i < mCurrentMenus.Count; i++)
                {
                    if (lParentNode.Children.Contains(mCurrentMenus[i].CurrentData))
                    {
                        lIndexToRemove = i;
                        lGlobalAnimation.AddAnimation(new UIAnim_CallCoroutine(mCurrentMenus[lIndexToRemove].OnClose(), false));

                    }
                }
                if (lIndexToRemove != -1) mCurrentMenus.RemoveAll(m => lParentNode.Children.Contains(m.CurrentData));
            }
            IMenu<InfosEnum, InfosEnum> lNewMenu = CreateMenu(lNode, MenuPart, "", "default");
            if (lNewMenu != null)
            {
                mCurrentMenus.Add(lNewMenu);
                lGlobalAnimation.AddAnimation(new UIAnim_CallCoroutine(lNewMenu.OnOpen(), false));
            }
        }
        return lGlobalAnimation;
    }

    /// <summary>
    /// Builds the node for each prefix of the URL by cutting at the last '/'. Example: "/home/a/b"
    /// tries "/home/a/b", "/home/a" and "/home", then stops at "", and is reversed to root-first
    /// order. A crumb is kept when its URL is a path prefix of the target; appending "/" keeps
    /// "/home/a" from matching "/home/ab". Other crumbs are queued to close. Kept crumbs are
    /// reopened to refresh their colours, and missing ones are created unless the template is
    /// "NoBreadcrumb". Because kept crumbs are ancestors of the new ones, the list stays
    /// root-first.
    /// </summary>
    private IEnumerator PrepareBreadcrumb(string url)
    {
        breadcrumbToClose.Clear();
        if (url == "/")
        {
            for (int i = 0; i < mBreadcrumbs.Count; i++)
            {
                Destroy(mBreadcrumbs[i].RectTr.gameObject);
            }
            mBreadcrumbs.Clear();
        }
        else
        {
            List<DataNode> nodesInUrl = new List<DataNode>();
            List<DataNode> alreadyCreated = new List<DataNode>();
            string originalUrl = url;
            while (url.Contains("/"))
            {
                var v = DataManager.GetInstance().GetNode(url);
                if (v != null) nodesInUrl.Add(v);
                url = url.Substring(0, url.LastIndexOf('/'));
            }
            nodesInUrl.Reverse();

            for (int i = 0; i < mBreadcrumbs.Count; i++)
            {
                if (!(originalUrl + "/").StartsWith(mBreadcrumbs[i].CurrentData.Url + "/", StringComparison.Ordinal))
                {
                    breadcrumbToClose.Add(mBreadcrumbs[i]);
                }
                else
                {
                    alreadyCreated.Add(mBreadcrumbs[i].CurrentData);
                }
            }
            mBreadcrumbs.RemoveAll((b) => breadcrumbToClose.Contains(b));
            for (int i = 0; i < nodesInUrl.Count; i++) 
            {
                if (alreadyCreated.Contains(nodesInUrl[i]))
                {
                    for (int j = 0; j < mBreadcrumbs.Count; j++)
                    {
                        if (mBreadcrumbs[j].CurrentData == nodesInUrl[i]) 
                        {
                            yield return mBreadcrumbs[j].OnOpen();
                        }
                    }
                }
                else if(nodesInUrl[i].Behaviour.BreadcrumbTemplate != "NoBreadcrumb")
                {
                    IMenu<InfosEnum, InfosEnum> menu = CreateMenu(nodesInUrl[i], BreadcrumbPart, nodesInUrl[i].Behaviour.BreadcrumbTemplate, "default");
                    if (menu != null) 
                    {
                        mBreadcrumbs.Add(menu);
                        yield return menu.OnOpen();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Runs three steps in sequence. First, each closing crumb slides to y -100 in 0.2 s and is
    /// then closed. Second, the siblings are reordered. Third, the remaining crumbs move into a
    /// row. Sending each crumb first in list order leaves the root crumb last, so it is drawn over
    /// the deeper crumbs it overlaps.
    /// </summary>
    private UIAnimation AnimateBreadcrumbs()
    {
        UIAnim_Sequence lGlobalAnimation = new UIAnim_Sequence(false);

        UIAnim_Group closeGrp = new UIAnim_Group(false);
        for (int i = 0; i < breadcrumbToClose.Count; i++)
        {
            UIAnim_Sequence sequenceInGrp = new UIAnim_Sequence(false);
            sequenceInGrp.AddAnimation(new UIAnim_GoToPosition(.2f, breadcrumbToClose[i].RectTr, new Vector3(breadcrumbToClose[i].RectTr.anchoredPosition.x, -100f)));
            sequenceInGrp.AddAnimation(new UIAnim_CallCoroutine(breadcrumbToClose[i].OnClose(), false));
            closeGrp.AddAnimation(sequenceInGrp);
        }
        lGlobalAnimation.AddAnimation(closeGrp);

        lGlobalAnimation.AddAnimation(new UIAnim_CallAction(() =>
        {
            for (int i = 0; i < mBreadcrumbs.Count; i++)
            {
                mBreadcrumbs[i].RectTr.SetAsFirstSibling();
            }
        }, false));

        // Each crumb starts 90 px before the previous one ends. Example: widths 200 and 250 give x
        // 0 and 110. The widths are read when the group is built, not when it plays.
        int start = 0;
        UIAnim_Group moveGroup = new UIAnim_Group(false);
        for (int i = 0; i < mBreadcrumbs.Count; i++)
        {
            moveGroup.AddAnimation(new UIAnim_GoToPosition(.2f, mBreadcrumbs[i].RectTr, new Vector3(start, 0), InterpolationType.Lerp));
            start += (int)mBreadcrumbs[i].RectTr.rect.width;
            start -= 90;
            Debug.Log(start);
        }
        lGlobalAnimation.AddAnimation(moveGroup);
        return lGlobalAnimation;
    }

    public override void UpdateLanguage()
    {
        
    }
    #endregion


    #region buttons
    /// <summary>
    /// Both buttons go through NavigateTo with the special URLs "Back" and "/", which NavigatingTo
    /// handles.
    /// </summary>
    private void SetButtons()
    {
        Back.onClick.AddListener(()=>{NavigateTo("Back");});
        Home.onClick.AddListener(()=>{NavigateTo("/");});
    }

    /// <summary>
    /// With one language or none, the picker is hidden. Otherwise it moves under ModulesPart, its
    /// mask shrinks to one 50 px button, and an invisible button over it opens the picker. The
    /// template serves as the first language button and the rest are cloned beside it. Each icon
    /// comes from the style key LanguageIcon plus the language code.
    /// </summary>
    private void SetLanguageMenu()
    {
        var langs = Config.Flux.GetLanguages();
        if (langs.Count <= 1)
        {
            LanguageMenu.gameObject.SetActive(false);
            return;
        }
        LanguageMenu.gameObject.SetActive(true);
        LanguageMenu.gameObject.transform.SetParent(ModulesPart);
        Style style = Style.GetStyle("BrirelioMenu");
       
        LanguageMask = LanguageMenu.Find("Languages").GetComponent<RectTransform>();
        LanguageMask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50);
        InvisibleButton = LanguageMenu.Find("InvisibleButton").GetComponent<Button>();
        InvisibleButton.onClick.AddListener(OpenLanguageMenu);

        GameObject template = LanguageMenu.Find("Languages/Button").gameObject;
        for (int i = 0; i < langs.Count; i++)
        {
            GameObject lButton = template;
            if (i != 0)
            {
                lButton = GameObject.Instantiate(template);
                lButton.transform.SetParent(template.transform.parent);
            }
            string pic = style.GetRaw(BrirelioMenuStyle.LanguageIcon.Value + langs[i]);
            lButton.transform.Find("Icon").GetComponent<Image>().sprite = MediaManager.GetInstance().GetSprite(pic);

            LanguageByButton.Add(lButton.GetComponent<Button>(), langs[i]);
            // lButton is declared inside the loop, so each lambda captures its own button.
            lButton.GetComponent<Button>().onClick.AddListener(()=> { LanguageClicked(lButton.GetComponent<Button>()); });
        }
    }

    /// <summary>
    /// Works only in the Basic camera mode. It hides the invisible button so the language buttons
    /// receive clicks, then widens the menu to 50 px per language (3 languages → 150 px, mask
    /// 150×75) over 0.3 s.
    /// </summary>
    private void OpenLanguageMenu()
    {
        if (BaseApplication.GetInstance().CameraMgr.Mode != CamMode.Basic) return;
        if (languageCoroutine != null) StopCoroutine(languageCoroutine);
        InvisibleButton.gameObject.SetActive(false);

        int wantedSize = 50 * Config.Flux.GetLanguages().Count;
        UIAnim_Group anim = new UIAnim_Group(false);
        anim.AddAnimation(new UIAnim_ChangeSize(.3f,LanguageMenu, new Vector2(wantedSize,50), InterpolationType.Lerp,0,true,false));
        anim.AddAnimation(new UIAnim_ChangeSize(.3f, LanguageMask, new Vector2(wantedSize, 75), InterpolationType.Lerp, 0, true, false));

        languageCoroutine = StartCoroutine(anim.DoAnimation());
    }

    /// <summary>
    /// Collapses the menu in 0.1 s, then moves the chosen button first so it is the one left
    /// visible in the 50 px mask, and restores the invisible button. The language is set at once,
    /// without waiting for the animation.
    /// </summary>
    private void LanguageClicked(Button pButt)
    {
        if (languageCoroutine != null) StopCoroutine(languageCoroutine);

        UIAnim_Group anim = new UIAnim_Group(false);
        anim.AddAnimation(new UIAnim_ChangeSize(.1f, LanguageMenu, new Vector2(0, 75), InterpolationType.Lerp, 0, true, false));
        anim.AddAnimation(new UIAnim_ChangeSize(.1f, LanguageMask, new Vector2(50, 75), InterpolationType.Lerp, 0, true, false));

        var seq = new UIAnim_Sequence(false);
        seq.AddAnimation(anim);
        seq.AddAnimation(new UIAnim_CallAction(() => { 
            pButt.transform.SetAsFirstSibling();
            InvisibleButton.gameObject.SetActive(true);
        },false));
        languageCoroutine = StartCoroutine(seq.DoAnimation());

        LanguageManager.GetInstance().SetLanguage(LanguageByButton[pButt], false);
    }
    #endregion
}
