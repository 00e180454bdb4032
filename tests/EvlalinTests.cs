/*
 * Runs EvlalinApp in the player and checks its menu navigation: the home list, the breadcrumb
 * strip that grows with each level, the crumb, Back and Home buttons, popups over lists, the
 * weather entry, refusal while the camera flies, the map window cut through the menu, the
 * statistics file and the idle timeout. Start turns on only the statistics module, sets the
 * timeout, starts the player and returns the first screen. Click joins a click, a one-second wait
 * and a screen dump. Part reads live RectTransforms under the menu manager, so layout sizes are
 * checked on the components themselves.
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The Evlalin layout through EvlalinApp in the player, on the test content tests/data/evlalin (French content, styles,
/// interface texts) with the statistics module.
/// </summary>
public class EvlalinTests
{
    private const string cScroll = "Evlalin/EvlalinMenu/MainMenu/DynamicMenu/ScrollView/";
    private const string cCrumbs = "Evlalin/EvlalinMenu/MainMenu/BreadcrumbPart/BreadcrumbMenu/";
    private const string cButtons = "Evlalin/EvlalinMenu/MainMenu/BreadcrumbPart/NavigationsButtons/";

    private readonly PlayerHost mPlayer = new PlayerHost();
    /// <summary>
    /// The current test's site folder, kept so the statistics file can be read from it.
    /// </summary>
    private string mRoot;

    /// <summary>
    /// pTimeout becomes the config's other.timeout; tests that never wait that long keep 120.
    /// </summary>
    private string Start(int pTimeout = 120)
    {
        mRoot = TerrainFolder.WriteSite("evlalin");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(mRoot, Config.cFileName)));
        // Replaces the activation object, so the statistics module is the only one on.
        lConfig["modules"]["activation"] = JSON.Parse("{\"StatisticModule\":true}");
        lConfig["other"]["timeout"] = pTimeout;
        File.WriteAllText(Path.Combine(mRoot, Config.cFileName), lConfig.ToString());
        // The output of starting, of a ten-second load wait and of the first screen, in one
        // string.
        return mPlayer.Start("EvlalinApp", mRoot) + mPlayer.Execute("wait 10") + mPlayer.Execute("screen");
    }

    /// <summary>Clicks, lets the navigation end, and gives what the player printed, then the screen.</summary>
    private string Click(string pTarget)
    {
        return mPlayer.Execute("click " + pTarget) + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
    }

    private RectTransform Part(string pPath)
    {
        // pPath is relative to the menu manager's transform. The cast throws if the part found is
        // a plain Transform.
        return (RectTransform)BaseApplication.GetInstance().MenuMgr.transform.Find(pPath);
    }

    [Fact]
    public void HomeListsItsChildrenInTheScrollColumn()
    {
        string lHome = Start();
        Assert.Contains(cScroll + "SimpleListMenu(Clone)/Items/SimpleMenuItem(Clone)/ItemName \"Visiter\"", lHome);
        Assert.Contains(cButtons + "Home/Text \"ACCUEIL\"", lHome);
        // The weather node is not among home's items; another test reaches it through the weather
        // zone.
        Assert.DoesNotContain("ItemName \"Météo\"", lHome);
        Assert.DoesNotContain("WelvavioBreadcrumb", lHome);
        // At home the strip has no crumbs and collapses to zero height.
        Assert.Equal(0f, Part("MainMenu/BreadcrumbPart").rect.height, 3);
    }

    [Fact]
    public void AnItemOpensItsMenuAndTheStripOpensWithOneCrumbPerLevel()
    {
        Start();
        Assert.Contains(cCrumbs + "WelvavioBreadcrumb(Clone)/Name \"Visiter\"", Click("Visiter"));
        string lMuseums = Click("Musées");
        Assert.Contains(cCrumbs + "WelvavioBreadcrumb(Clone)/Name \"Visiter\"", lMuseums);
        Assert.Contains(cCrumbs + "WelvavioBreadcrumb(Clone)/Name \"Musées\"", lMuseums);
        Assert.Contains(cScroll + "SimpleListMenu(Clone)/Items/SimpleMenuItem(Clone)/ItemName \"Musée dauphinois\"", lMuseums);
        // With crumbs the strip is 180 px high, and the scroll view and the menu below it are
        // resized and moved.
        Assert.Equal(180f, Part("MainMenu/BreadcrumbPart").rect.height, 3);
        Assert.Equal(1290f, Part("MainMenu/DynamicMenu/ScrollView").rect.height, 3);
        Assert.Equal(-530f, Part("MainMenu/DynamicMenu").anchoredPosition.y, 3);
    }

    [Fact]
    public void ACrumbBackAndHomeNavigate()
    {
        Start();
        Click("Visiter");
        Click("Musées");
        string lCrumb = Click(cCrumbs + "WelvavioBreadcrumb(Clone)");
        Assert.Contains("ItemName \"Musées\"", lCrumb);
        // Removing "ItemName" leaves only crumb Name entries, so the list item Musées cannot
        // satisfy this check.
        Assert.DoesNotContain("Name \"Musées\"", lCrumb.Replace("ItemName", ""));

        Click("Musées");
        string lBack = Click(cButtons + "Back");
        Assert.Contains("ItemName \"Musées\"", lBack);
        Assert.DoesNotContain("ItemName \"Musée dauphinois\"", lBack);

        string lHome = Click(cButtons + "Home");
        Assert.Contains("ItemName \"Visiter\"", lHome);
        Assert.DoesNotContain("WelvavioBreadcrumb", lHome);
        Assert.Equal(0f, Part("MainMenu/BreadcrumbPart").rect.height, 3);
    }

    [Fact]
    public void APopupOpensOverTheListAndTheSameUrlOrBackClosesIt()
    {
        Start();
        Click("Visiter");
        Click("Musées");
        string lPopup = Click("Musée dauphinois");
        Assert.Contains(cScroll + "WelvavioStopPointPopup(Clone)/Name \"Musée dauphinois\"", lPopup);
        // The popup lies over the list, which stays in the scene.
        Assert.Contains("ItemName \"Musée dauphinois\"", lPopup);
        // Clicking Musées, the URL already shown, closes the popup.
        Assert.DoesNotContain("WelvavioStopPointPopup", Click("Musées"));

        Click("Musée dauphinois");
        string lBack = Click(cButtons + "Back");
        Assert.DoesNotContain("WelvavioStopPointPopup", lBack);
        Assert.Contains("ItemName \"Musée dauphinois\"", lBack);
    }

    [Fact]
    public void WeatherOpensTheWeatherNode()
    {
        Start();
        string lWeather = Click("Evlalin/EvlalinMenu/WeatherZone");
        Assert.Contains(cScroll + "SimpleListMenu(Clone)/Items/SimpleMenuItem(Clone)/ItemName \"Aujourd'hui : soleil\"", lWeather);
    }

    [Fact]
    public void NavigationIsRefusedWhileTheCameraFliesToATarget()
    {
        Start();
        CameraManager lCamera = BaseApplication.GetInstance().CameraMgr;
        // Starts a flight to a point 100 units aside; a navigation click during the flight is
        // ignored.
        lCamera.GoTo(lCamera.transform.position + new Vector3(100f, 0f, 0f), true);
        Assert.DoesNotContain("ItemName \"Musées\"", Click("Visiter"));
        // After a second the same click is accepted.
        mPlayer.Execute("wait 1");
        Assert.Contains("ItemName \"Musées\"", Click("Visiter"));
    }

    [Fact]
    public void AWindowOnTheMapLetsItsTouchesThrough()
    {
        Start();
        CameraManager lCamera = BaseApplication.GetInstance().CameraMgr;
        Vector3 lStart = lCamera.transform.position;
        // The menu's objects, given no size, lie at the centre of the screen.
        mPlayer.Execute("drag 960 540 1060 540");
        // The drag lands on the menu, so the camera does not move.
        Assert.Equal(lStart, lCamera.transform.position);

        EvlalinMenuManager lMenu = (EvlalinMenuManager)BaseApplication.GetInstance().MenuMgr;
        // The screen is 1920 × 1080, since its centre is (960, 540). The rect leaves 480 px on
        // each side and 270 px above and below, a quarter of each dimension, hence offsets of
        // 0.25.
        lMenu.SetMaskToViewMap(new Rect(480, 270, 960, 540), true, 0);
        Assert.Equal(new Vector4(0.25f, 0.25f, 0.25f, 0.25f), lMenu.GetComponent<InverseMask>().offset);
        // The same drag now falls inside the window and reaches the map.
        mPlayer.Execute("drag 960 540 1060 540");
        Assert.NotEqual(lStart, lCamera.transform.position);
    }

    [Fact]
    public void TheStatisticsModuleRecordsEachPage()
    {
        Start();
        Click("Visiter");
        Click("Musées");
        string[] lLines = File.ReadAllLines(Path.Combine(mRoot, StatisticModule.cFileName));
        // Compares each line's text after its first ';', one entry per page in visit order. A line
        // without ';' is kept whole, because IndexOf gives −1 and Substring then starts at 0.
        Assert.Equal(new[] { "home", "/home/visiter", "/home/visiter/musees" }, Array.ConvertAll(lLines, pLine => pLine.Substring(pLine.IndexOf(';') + 1)));
    }

    [Fact]
    public void TheTimeoutReturnsHome()
    {
        Start(2);
        mPlayer.Execute("tap 10 10");
        Assert.Contains("ItemName \"Musées\"", Click("Visiter"));
        // The one-second wait in Click plus 1.5 s exceeds the two-second timeout counted from the
        // last click, so the app returns home.
        Assert.Contains("ItemName \"Visiter\"", mPlayer.Execute("wait 1.5") + mPlayer.Execute("screen"));
    }
}
