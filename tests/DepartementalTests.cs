/*
 * Drives the Departemental kiosk layout through a hosted player, writing a fresh site for each
 * test, and checks what the player prints and the scene it builds. Start writes the site, patches
 * its config and waits for the home screen; Click sends a click, waits for the navigation and
 * prints the screen, so each assertion reads the text of one step. The tests cover the offices
 * selector, breadcrumbs, paged fiche lists, the panel resize with the camera view, search, the
 * winter terrain and the idle timeout.
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Departemental layout through DepartementalApp in the player, on the test content tests/data/departemental (two
/// offices, the local one at the kiosk's position; a list of twenty items, a snow menu) with the kiosk position,
/// availability and compass modules, "ski" as snow menu and a 5 s timeout.
/// </summary>
public class DepartementalTests : IDisposable
{
    /// <summary>
    /// Scene paths as the player prints them; the selector path ends with a space so that a quoted
    /// label can follow it.
    /// </summary>
    private const string cMenu = "Departemental/DepartementalMenu/";
    private const string cSelector = cMenu + "MainMenu/ZoneMenu/DptFirstMenuSelection(Clone)/Items/DptFirstMenuSelectionItem(Clone)/Text ";
    private const string cList = cMenu + "MainMenu/ZoneMenu/DptFicheList(Clone)/";

    private readonly PlayerHost mPlayer = new PlayerHost();

    /// <summary>
    /// ScreenScale is static, so a test that changes it must not leave it set for the next one.
    /// </summary>
    public void Dispose()
    {
        DepartementalMenuManager.ScreenScale = 1;
    }

    private string Start()
    {
        string lRoot = TerrainFolder.WriteSite("departemental");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        // Turns on the kiosk position marker, the availability module and the compass; the ski
        // menu becomes a snow menu, and the idle time before returning home is 5 s.
        lConfig["modules"]["activation"] = JSON.Parse("{\"YouAreHerePOI\":true,\"AvailablityModule\":true,\"DynamicCompassModule\":true}");
        lConfig["modules"]["snow"] = JSON.Parse("[\"ski\"]");
        lConfig["other"]["timeout"] = 5;
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        // Ten seconds let setup and the first navigation end before the screen is printed.
        return mPlayer.Start("DepartementalApp", lRoot) + mPlayer.Execute("wait 10") + mPlayer.Execute("screen");
    }

    /// <summary>Clicks, lets the navigation end, and gives what the player printed, then the screen.</summary>
    private string Click(string pTarget)
    {
        return mPlayer.Execute("click " + pTarget) + mPlayer.Execute("wait 2") + mPlayer.Execute("screen");
    }

    private static ScrollRect ListScroll()
    {
        return UnityEngine.Object.FindObjectOfType<DptFicheList>().GetComponent<ScrollRect>();
    }

    [Fact]
    public void HomeShowsTheOfficesSelectorAndTheCameraOverTheKiosk()
    {
        string lHome = Start();
        Assert.Contains("Navigating to : /", lHome);
        Assert.Contains(cSelector + "\"Office de Grenoble\"", lHome);
        Assert.Contains(cSelector + "\"Office du Vercors\"", lHome);
        Assert.Contains("map Point /dpt_offices/grenoble", lHome);
        Transform lItems = UnityEngine.Object.FindObjectOfType<SimpleListMenu>().transform.Find("Items");
        // The two office tiles carry different colours, the first blue and the second green.
        Assert.Equal(new Color(0, 90 / 255f, 160 / 255f), lItems.GetChild(0).Find("Image").GetComponent<Image>().color);
        Assert.Equal(new Color(120 / 255f, 180 / 255f, 40 / 255f), lItems.GetChild(1).Find("Image").GetComponent<Image>().color);

        // The kiosk is at the centre of the view right of the panel, (0.6, 0.1, 0.3, 0.8) of the screen.
        BaseApplication.GetModule(out YouAreHerePOI lHere);
        // With that view rect, x is 0.6 + 0.3 / 2 = 0.75 and y is 0.1 + 0.8 / 2 = 0.5 of the
        // screen.
        Vector3 lKiosk = BaseApplication.GetInstance().CameraMgr.WorldToScreenPoint(lHere.WorldCoordinates);
        Assert.Equal(0.75f * Screen.width, lKiosk.x, 0);
        Assert.Equal(0.5f * Screen.height, lKiosk.y, 0);
    }

    [Fact]
    public void ThePanelIsOnTheLeftAndAnOfficeIsCentredRightOfItFromTheStart()
    {
        Start();
        Assert.Equal(cMenu + "MainMenu at (0.0, 540.0, 0.0) rotation (0.0, 0.0, 0.0)\n", mPlayer.Execute("where " + cMenu + "MainMenu"));
        Click("Office de Grenoble");
        Assert.Equal(cMenu + "NavigationButtons at (784.0, 1080.0, 0.0) rotation (0.0, 0.0, 0.0)\n", mPlayer.Execute("where " + cMenu + "NavigationButtons"));

        // The office, at the kiosk, is at the centre of the view right of the panel before any resize.
        BaseApplication.GetModule(out YouAreHerePOI lHere);
        Vector3 lOffice = BaseApplication.GetInstance().CameraMgr.WorldToScreenPoint(lHere.WorldCoordinates);
        Assert.Equal(0.75f * Screen.width, lOffice.x, 0);
        Assert.Equal(0.5f * Screen.height, lOffice.y, 0);
    }

    [Fact]
    public void HomeAfterTheCameraTurnedShowsTheKioskAsAtStart()
    {
        Start();
        CameraManager lCamera = BaseApplication.GetInstance().CameraMgr;
        Vector3 lHome = lCamera.transform.position;
        // The camera is turned 30 degrees away from its start before an office opens, so Home must
        // restore the start position and not the last one.
        lCamera.RotateCamAround(-30f);
        Click("Office de Grenoble");
        Click(cMenu + "NavigationButtons/HomeButton");
        // Within a thousandth of a unit; the message shows the position reached.
        Assert.True(Vector3.Distance(lHome, lCamera.transform.position) < 1e-3f, lCamera.transform.position.ToString());
    }

    [Fact]
    public void ChoosingAnOfficeOpensItsMenuWithBreadcrumbs()
    {
        Start();
        string lOffice = Click("Office de Grenoble");
        Assert.Contains("Navigating to : /dpt_offices/grenoble", lOffice);
        Assert.Contains("BreadcrumbZone/WelvavioBreadcrumb(Clone)/Name \"Offices de tourisme\"", lOffice);
        Assert.Contains("BreadcrumbZone/WelvavioBreadcrumb(Clone)/Name \"Office de Grenoble\"", lOffice);
        Assert.Contains(cList + "Items/DptMenuListItem(Clone)/Text \"Randonnées\"", lOffice);
        Assert.Contains(cList + "Items/DptFirstFicheItem(Clone)/Text \"Ski de fond\"", lOffice);
        // Once an office is chosen, the selector is gone and the other office is no longer put on
        // the map.
        Assert.DoesNotContain("DptFirstMenuSelection", lOffice);
        Assert.DoesNotContain("map Point /dpt_offices/vercors", lOffice);
    }

    [Fact]
    public void AMenuOfFichesListsThemInPagesAndKeepsItsPageWhileDeeperPagesAreOpen()
    {
        Start();
        Click("Office de Grenoble");
        string lHikes = Click("Randonnées");
        Assert.Contains(cList + "Items/DptFicheListItem(Clone)/Text \"Sentier 19\"", lHikes);
        Assert.Contains(cList + "Items/DptFicheListItem(Clone)/City/Text \"Grenoble\"", lHikes);
        Assert.Contains(cList + "Paging/Page(Clone)/Text \"2\"", lHikes);
        Assert.DoesNotContain(cList + "Paging/Page(Clone)/Text \"3\"", lHikes);
        // A normalized y of 1 is the top of the scroll view, the first page; 0 is the bottom, the
        // second of two pages.
        Assert.Equal(1f, ListScroll().normalizedPosition.y, 3);

        // Clicking the first page label leaves the list where it is.
        Click(cList + "Paging/Page(Clone)/Text");
        Assert.Equal(1f, ListScroll().normalizedPosition.y, 3);
        Click("2");
        Assert.Equal(0f, ListScroll().normalizedPosition.y, 3);

        Assert.Contains("Text \"Boucle du lac\"", Click("Boucles"));
        // Back from the deeper Boucles page returns to the list still on page two; reopening it
        // through the crumb and the menu starts again at the top.
        Click(cMenu + "NavigationButtons/BackButton");
        Assert.Equal(0f, ListScroll().normalizedPosition.y, 3);
        Click("Office de Grenoble");
        Click("Randonnées");
        Assert.Equal(1f, ListScroll().normalizedPosition.y, 3);
    }

    [Fact]
    public void AtAScreenScaleOfTwoAMenuTileTakesTheLayoutOfItsSize()
    {
        DepartementalMenuManager.ScreenScale = 2;
        Start();
        Click("Office de Grenoble");
        // The 420x240 tile at twice the size: its icon 30 px above the centre, its text 400x85, both doubled.
        Transform lTile = UnityEngine.Object.FindObjectOfType<DptFirstFicheItem>().transform;
        Assert.Equal(new Vector2(840, 480), ((RectTransform)lTile).rect.size);
        Assert.Equal(new Vector2(0, 60), ((RectTransform)lTile.Find("Image")).anchoredPosition);
        Assert.Equal(new Vector2(800, 170), ((RectTransform)lTile.Find("Text")).rect.size);
    }

    [Fact]
    public void ACrumbBackAndHomeNavigate()
    {
        Start();
        Click("Office de Grenoble");
        Click("Randonnées");
        // The office crumb goes back two levels: its tiles show again, and the hikes list and
        // crumb are gone.
        string lCrumb = Click("Office de Grenoble");
        Assert.Contains("Text \"Ski de fond\"", lCrumb);
        Assert.DoesNotContain("Sentier 1", lCrumb);
        Assert.DoesNotContain("Name \"Randonnées\"", lCrumb);

        // Back from an office reaches home, with the selector and no breadcrumbs.
        string lBack = Click(cMenu + "NavigationButtons/BackButton");
        Assert.Contains(cSelector + "\"Office du Vercors\"", lBack);
        Assert.DoesNotContain("WelvavioBreadcrumb", lBack);

        Click("Office du Vercors");
        // Home from the other office also clears that office's content.
        string lHome = Click(cMenu + "NavigationButtons/HomeButton");
        Assert.Contains(cSelector + "\"Office de Grenoble\"", lHome);
        Assert.DoesNotContain("Grotte de Choranche", lHome);
    }

    [Fact]
    public void TheResizeButtonSwitchesWideAndNarrowAndTheCameraViewFollows()
    {
        Start();
        Click("Office de Grenoble");
        Click("Randonnées");
        DepartementalMenuManager lManager = (DepartementalMenuManager)BaseApplication.GetInstance().MenuMgr;
        BaseApplication.GetModule(out DynamicCompassModule lCompass);

        // Narrow: the panel is 308 wide, the camera view widens, and the compass starts at the
        // panel edge with the rest of the 1920-pixel width, 1920 − 308 = 1612; the list then
        // spreads over at least four pages.
        string lNarrow = Click(cMenu + "MainMenu/ResizeMenuButton");
        Assert.False(lManager.IsFullSize);
        Assert.Equal(308f, ((RectTransform)lManager.transform.Find("MainMenu")).rect.width, 3);
        Assert.Equal(new Rect(0.2f, 0.1f, 0.65f, 0.8f), BaseApplication.GetInstance().CameraMgr.RectView);
        Assert.Equal(new Rect(308, 0, 1612, 75), lCompass.displayRect);
        Assert.Contains(cList + "Paging/Page(Clone)/Text \"4\"", lNarrow);

        // Wide again: 1000 + 920 = 1920 for the compass, the view returns to its start rect, and
        // there are fewer than three pages.
        string lWide = Click(cMenu + "MainMenu/ResizeMenuButton");
        Assert.True(lManager.IsFullSize);
        Assert.Equal(1000f, ((RectTransform)lManager.transform.Find("MainMenu")).rect.width, 3);
        Assert.Equal(new Rect(0.6f, 0.1f, 0.3f, 0.8f), BaseApplication.GetInstance().CameraMgr.RectView);
        Assert.Equal(new Rect(1000, 0, 920, 75), lCompass.displayRect);
        Assert.DoesNotContain(cList + "Paging/Page(Clone)/Text \"3\"", lWide);

        // Home widens a narrow panel; the next click narrows it again.
        Click(cMenu + "MainMenu/ResizeMenuButton");
        Click(cMenu + "NavigationButtons/HomeButton");
        Assert.True(lManager.IsFullSize);
        Click("Office de Grenoble");
        Click(cMenu + "MainMenu/ResizeMenuButton");
        Assert.Equal(new Rect(0.2f, 0.1f, 0.65f, 0.8f), BaseApplication.GetInstance().CameraMgr.RectView);
    }

    [Fact]
    public void SearchListsTheMatchingNodesAndAResultOpensItsNode()
    {
        Start();
        Click(cMenu + "MainMenu/SearchZone/Field");
        Click(cMenu + "NavigationButtons/HomeButton");
        // Home leaves the search page: the field opens it again, with the navigation buttons.
        string lSearch = Click(cMenu + "MainMenu/SearchZone/Field");
        Assert.StartsWith(cMenu + "NavigationButtons at (784.0, 1080.0", mPlayer.Execute("where " + cMenu + "NavigationButtons"));
        Assert.Contains(cMenu + "Keyboard/Effacer/Text \"Effacer\"", lSearch);
        // Keys are clicked by label, with one navigation wait each; a string that matches no node
        // shows no result list.
        foreach (string lKey in new[] { "X", "Y", "Z" })
        {
            lSearch = Click(lKey);
        }
        Assert.Contains("SearchZone/Field/Text \"XYZ\"", lSearch);
        Assert.DoesNotContain(cMenu + "MainMenu/SearchList/", lSearch);

        // Three Effacer clicks clear XYZ; typed without accents, RANDONNEE still lists the
        // Randonnées menu and no fiche.
        foreach (string lKey in new[] { "Effacer", "Effacer", "Effacer", "R", "A", "N", "D", "O", "N", "N", "E", "E" })
        {
            lSearch = Click(lKey);
        }
        Assert.Contains(cMenu + "MainMenu/SearchList/DptMenuListItem(Clone)/Text \"Randonnées\"", lSearch);
        Assert.DoesNotContain("SearchList/DptFicheListItem", lSearch);

        // Choosing a result opens its node, closes the list and the keyboard, and empties the
        // field.
        string lResult = Click("Randonnées");
        Assert.Contains("Navigating to : /dpt_offices/grenoble/randos", lResult);
        Assert.Contains(cList + "Items/DptFicheListItem(Clone)/Text \"Sentier 1\"", lResult);
        Assert.DoesNotContain("SearchList/", lResult);
        Assert.DoesNotContain(cMenu + "Keyboard", lResult);
        Assert.Contains("SearchZone/Field/Text \"\"", lResult);
    }

    [Fact]
    public void ASnowMenuTurnsTheTerrainToWinterAndLeavingItTurnsItBack()
    {
        Start();
        // The cast gives access to the tiles and to the two materials compared below.
        Terrain_AutoDDS.WorldModule lWorld = (Terrain_AutoDDS.WorldModule)BaseApplication.GetInstance().WorldMng;
        Click("Office de Grenoble");
        // Opening the snow menu prints this line and gives every tile the winter material; Back
        // restores summer on every tile.
        Assert.Contains("winter is coming", Click("Ski de fond"));
        Assert.All(lWorld.GetTiles(), pTile => Assert.Same(lWorld.m_WinterMat, pTile.GetComponent<MeshRenderer>().material));
        Click(cMenu + "NavigationButtons/BackButton");
        Assert.All(lWorld.GetTiles(), pTile => Assert.Same(lWorld.m_SummerMat, pTile.GetComponent<MeshRenderer>().material));
    }

    [Fact]
    public void TheTimeoutReturnsHome()
    {
        Start();
        Click("Office de Grenoble");
        // The office click already waited 2 s, so had the tap not restarted the 5 s idle count,
        // home would appear within these 4.9 s; the newline keeps deeper paths from matching the
        // home line.
        Assert.DoesNotContain("Navigating to : /" + Environment.NewLine, mPlayer.Execute("tap 1900 1000") + mPlayer.Execute("wait 4.9"));
        // 0.2 s more passes the 5 s after the tap, and 1 s more lets the navigation home end
        // before the screen is printed.
        string lHome = mPlayer.Execute("wait 0.2") + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
        Assert.Contains("Navigating to : /" + Environment.NewLine, lHome);
        Assert.Contains(cSelector + "\"Office de Grenoble\"", lHome);
    }
}
