/*
 * Tests that run the Brirelio layout in a PlayerHost and check the text the player prints. Start
 * writes a fresh site, edits its config and optional availability file, starts the player and
 * returns its output up to the first screen. Click sends a click, waits one second and prints the
 * screen again, so each assertion matches hierarchy paths and quoted texts from those printouts.
 * mPlayer and mRoot hold the state of one test, so Start must run before any Click. The last test
 * drives the animation classes directly through PlayerLoop, not through the player.
 */
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The Brirelio layout through BrirelioApp in the player, on the test content tests/data/brirelio (French and English,
/// styles, today's availabilities of two shops, a past one of a third) with the kiosk position, statistics and availability modules.
/// </summary>
public class BrirelioTests
{
    /// <summary>
    /// Prefix of the navigation buttons in the printed hierarchy; a button name such as Back or
    /// Home is appended to form a click target.
    /// </summary>
    private const string cButtons = "Brirelio/BrirelioMenu/NavButtons/";
    /// <summary>
    /// Prefix of the language strip; the first language's button is printed as "Button" and each
    /// further one as "Button(Clone)".
    /// </summary>
    private const string cLanguages = "Brirelio/BrirelioMenu/ModuleParts/LanguageMenu/Languages/";

    /// <summary>
    /// xUnit makes a new instance of the class for each test, so every test gets its own player.
    /// </summary>
    private readonly PlayerHost mPlayer = new PlayerHost();
    /// <summary>
    /// Folder of the site written by Start; tests later read the statistics file from it or rewrite
    /// dispos.json in it.
    /// </summary>
    private string mRoot;

    /// <summary>
    /// pLanguages is JSON array text. When pDispos is not null, it replaces dispos.json before the
    /// player starts.
    /// </summary>
    private string Start(bool pPaging = false, string pLanguages = "[\"fr\",\"en\"]", bool pMinimap = false, string pDispos = null)
    {
        mRoot = TerrainFolder.WriteSite("brirelio");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(mRoot, Config.cFileName)));
        lConfig["flux"]["languages"] = JSON.Parse(pLanguages);
        // This replaces the whole activation object, so it holds just these keys, plus
        // MinimapModule when pMinimap is set.
        lConfig["modules"]["activation"] = JSON.Parse("{\"YouAreHerePOI\":true,\"StatisticModule\":true,\"AvailablityModule\":true,\"Paging\":" + (pPaging ? "true" : "false") + "}");
        if (pMinimap)
        {
            lConfig["modules"]["activation"]["MinimapModule"] = JSON.Parse("true");
            lConfig["modules"]["minimap"] = JSON.Parse("{\"image\":\"carte.png\",\"boundaries\":[919000,922000,6578000,6581000]}");
            // The minimap image named in the config is a copy of the site's noData.png, put in the
            // media folder under that name.
            File.Copy(Path.Combine(mRoot, "noData.png"), Path.Combine(MediaManager.GetInstance().MediaFolder, "carte.png"), true);
        }
        // The edited config must be on disk before mPlayer.Start, which reads the site from mRoot.
        File.WriteAllText(Path.Combine(mRoot, Config.cFileName), lConfig.ToString());
        if (pDispos != null)
        {
            File.WriteAllText(Path.Combine(mRoot, "dispos.json"), pDispos);
        }
        // Ten seconds of player time let the opening navigation to /home end before the screen is
        // printed.
        return mPlayer.Start("BrirelioApp", mRoot) + mPlayer.Execute("wait 10") + mPlayer.Execute("screen");
    }

    /// <summary>Clicks, lets the navigation end, and gives what the player printed, then the screen.</summary>
    private string Click(string pTarget)
    {
        return mPlayer.Execute("click " + pTarget) + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
    }

    [Fact]
    public void ItemsOpenTheirMenuOrPopupWithBreadcrumbsBackAndHome()
    {
        string lHome = Start();
        Assert.Contains("Navigate to : /home", lHome);
        Assert.Contains("/Items/SimpleMenuItem(Clone)/ItemName \"Mobilité\"", lHome);
        Assert.Contains("/Items/ImageAndTextMenuItem(Clone)/ItemInfo \"Grenoble\"", lHome);

        string lTourism = Click("Tourisme");
        Assert.Contains("BreadcrumbPart/WelvavioBreadcrumb(Clone)/Name \"Tourisme\"", lTourism);
        Assert.Contains("/Items/ImageAndTextMenuItem(Clone)/ItemName \"Randonnées\"", lTourism);
        Assert.Contains("/Items/VideoMenuItem(Clone)/Video", lTourism);
        Assert.DoesNotContain("\"Mobilité\"", lTourism);

        string lHikes = Click("Randonnées");
        Assert.Contains("WelvavioBreadcrumb(Clone)/Name \"Randonnées\"", lHikes);
        Assert.Contains("WelvavioBreadcrumb(Clone)/Name \"Tourisme\"", lHikes);
        Assert.Contains("/Items/RandoMenuItem(Clone)/InfoTxt \"2h30\"", lHikes);

        string lPopup = Click("Sentier des crêtes");
        Assert.Contains("Brirelio/WelvavioFicheItinerary(Clone)/Title \"Sentier des crêtes\"", lPopup);
        // The itinerary popup takes the place of the menu, so no MenuPart line is printed.
        Assert.DoesNotContain("MenuPart", lPopup);

        string lBack = Click(cButtons + "Back");
        Assert.Contains("Navigate to : /home/tourisme", lBack);
        Assert.DoesNotContain("WelvavioFicheItinerary", lBack);
        Assert.DoesNotContain("WelvavioBreadcrumb(Clone)/Name \"Randonnées\"", lBack);

        string lBackHome = Click(cButtons + "Home");
        Assert.DoesNotContain("WelvavioBreadcrumb", lBackHome);
        Assert.Contains("ItemName \"Mobilité\"", lBackHome);
        // The statistics file logs the path of the opened popup.
        Assert.Contains(";/home/tourisme/randos/sentier", File.ReadAllText(Path.Combine(mRoot, StatisticModule.cFileName)));
    }

    [Fact]
    public void BackFollowsTheHistoryAndStopsAtHome()
    {
        Start();
        Click("Mobilité");
        Click("Commerces");
        // The history runs home, Mobilité, Commerces: the first Back returns to the Mobilité list
        // and the second returns home.
        Assert.Contains("ItemName \"Trajet vers la gare\"", Click(cButtons + "Back"));
        Assert.Contains("ItemName \"Tourisme\"", Click(cButtons + "Back"));
        // At home the history is empty, so the third Back starts no navigation and prints no
        // Navigate line.
        Assert.DoesNotContain("Navigate to", Click(cButtons + "Back"));
    }

    [Fact]
    public void ARedirectOpensItsTarget()
    {
        Start();
        // A redirect prints two navigations: first to its own path, then to its target.
        string lRedirected = Click("Aller aux randonnées");
        Assert.Contains("Navigate to : /home/raccourci", lRedirected);
        Assert.Contains("Navigate to : /home/tourisme/randos", lRedirected);
        Assert.Contains("ItemName \"Sentier des crêtes\"", lRedirected);
    }

    [Fact]
    public void TheParentsMenusToDisplayOnMapAndAroundMeAreSecondary()
    {
        Start();
        Assert.DoesNotContain("map ", Click("Tourisme"));
        string lHikes = Click("Randonnées");
        Assert.Contains("map Track /home/tourisme/randos/sentier", lHikes);
        Assert.Contains("map Point /home/tourisme/ski/verte", lHikes);
        // In the hikes menu, verte counts as secondary and sentier does not.
        Assert.True(BrirelioMenuManager.IsSecondaryElement(DataManager.GetInstance().GetNode("verte")));
        Assert.False(BrirelioMenuManager.IsSecondaryElement(DataManager.GetInstance().GetNode("sentier")));
        Assert.DoesNotContain("map ", Click(cButtons + "Home"));

        string lAroundMe = Click("Autour de moi");
        // IndexOf compares where the two names appear in the printout, which checks the order of
        // the listed items.
        Assert.True(lAroundMe.IndexOf("\"Office de tourisme\"") < lAroundMe.IndexOf("\"Gare routière\""));
        // After opening Around me, sentier counts as secondary too, so the result depends on the
        // menu being shown.
        Assert.True(BrirelioMenuManager.IsSecondaryElement(DataManager.GetInstance().GetNode("sentier")));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ListsOfOverTwentyItemsArePagedWhenPagingIsOn(bool pPaging)
    {
        Start(pPaging);
        Assert.Contains("MenuPart/SimpleListMenu(Clone)", Click("Mobilité"));
        string lShops = Click("Commerces");
        // With over twenty shops and paging on, the list is split into pages of twenty: "1 / 2" is
        // shown and Commerce 21 is only on page 2. With paging off, all shops are in one list.
        Assert.Equal(pPaging, lShops.Contains("PagedListMenu(Clone)/Page \"1 / 2\""));
        Assert.Equal(!pPaging, lShops.Contains("ItemName \"Commerce 21\""));
        Assert.Contains("ItemName \"Commerce 20\"", lShops);
        if (pPaging)
        {
            string lNext = Click("Brirelio/BrirelioMenu/MenuPart/PagedListMenu(Clone)/Next");
            Assert.Contains("ItemName \"Commerce 21\"", lNext);
            Assert.DoesNotContain("ItemName \"Commerce 20\"", lNext);
        }
    }

    [Fact]
    public void TheLanguageStripListsTheLanguagesAndShowsTheMenusAndAvailabilitiesInTheChosenOne()
    {
        string lFrench = Start();
        Assert.Contains(cLanguages + "Button/Icon", lFrench);
        Assert.Contains(cLanguages + "Button(Clone)/Icon", lFrench);
        Click("Tourisme");
        // The cloned button belongs to the second language in the config, en.
        string lEnglish = Click(cLanguages + "Button(Clone)");
        Assert.Contains("Langue : en", lEnglish);
        Assert.Contains("ItemName \"Tourism\"", lEnglish);
        Assert.DoesNotContain("Tourisme", lEnglish);
        Click("Mobility");
        string lShops = Click("Shops");
        // Of the two shops with an availability for today, one shows as open and one as closed.
        Assert.Contains("/Dispo/Image/Text \"Availability_Open\"", lShops);
        Assert.Contains("/Dispo/Image/Text \"Availability_Close\"", lShops);

        // A second Start with one language rewrites the site; no language strip is built then.
        Assert.DoesNotContain("LanguageMenu", Start(pLanguages: "[\"fr\"]"));
    }

    [Fact]
    public void AShopWithoutAnAvailabilityForTodayShowsNoBadge()
    {
        Start();
        Click("Mobilité");
        // Splitting on the badge path yields one more piece than there are matches, so 2 badges:
        // the third shop's availability is for a past day.
        Assert.Equal(2, Click("Commerces").Split("/Dispo/Image/Text").Length - 1);
    }

    [Fact]
    public void AnUrlOfNoNodeOpensNothingAndTheNavigationGoesOn()
    {
        Start();
        // The call goes to the menu manager directly. The unknown path opens nothing, and the next
        // click still navigates normally.
        BaseApplication.GetInstance().MenuMgr.NavigateTo("/home/inconnu");
        mPlayer.Execute("wait 1");
        Assert.Contains("ItemName \"Randonnées\"", Click("Tourisme"));
        Assert.Null(BaseApplication.GetInstance().MenuMgr.CreateMenu(null, null));
    }

    [Fact]
    public void AnAvailabilityFileWithoutDataIsFetchedAgainAnHourLater()
    {
        Start(pDispos: "{\"data\":{}}");
        // The new file gives shop c1 the value 1 under today's date as "yyyy-MM-dd", which the
        // later assertion shows as open.
        File.WriteAllText(Path.Combine(mRoot, "dispos.json"), "{\"data\":{\"createdAt\":\"2026-01-02\",\"dispos\":{\"c1\":{\"" + System.DateTime.Now.ToString("yyyy-MM-dd") + "\":1}}}}");
        // An hour of player time passes, so the availabilities are fetched again and the new file
        // is read.
        mPlayer.Execute("wait 3600");
        Click("Mobilité");
        Assert.Contains("/Dispo/Image/Text \"Availability_Open\"", Click("Commerces"));
    }

    [Fact]
    public void TheMinimapIsInTheScreensTopRightCorner()
    {
        Start(pMinimap: true);
        // The where command prints the object's position and rotation; the expected text must
        // match exactly, down to the trailing newline.
        Assert.Equal("Brirelio/BrirelioMenu/ModuleParts/Minimap(Clone) at (1895.0, 1055.0, 0.0) rotation (0.0, 0.0, 0.0)\n",
            mPlayer.Execute("where Brirelio/BrirelioMenu/ModuleParts/Minimap(Clone)"));
    }

    [Fact]
    public void AnimationsMoveAndResizeOverFramesTogetherThenInTurn()
    {
        // This resets the player loop so that the runs below start from the new coroutine.
        PlayerLoop.Reset();
        RectTransform lTarget = new GameObject("Target").AddComponent<RectTransform>();
        bool lDone = false;
        // The group plays both animations at once; the sequence plays the group, then the action.
        UIAnim_Group lGroup = new UIAnim_Group(false);
        lGroup.AddAnimation(new UIAnim_GoToPosition(0.2f, lTarget, new Vector3(100, 50)));
        lGroup.AddAnimation(new UIAnim_ChangeSize(0.2f, lTarget, new Vector2(300, 40), InterpolationType.Lerp, 0, true, false));
        UIAnim_Sequence lSequence = new UIAnim_Sequence(false);
        lSequence.AddAnimation(lGroup);
        lSequence.AddAnimation(new UIAnim_CallAction(() => lDone = true, false));
        CoroutineObject.GetInstance().StartCoroutine(lSequence.DoAnimation());

        // At 0.1 s of a 0.2 s group, both animations are halfway: x has gone from 0 to 50 of 100,
        // width from 100 to 200 of 300, and the action has not run.
        PlayerLoop.Run(0.1f);
        Assert.Equal(50f, lTarget.anchoredPosition.x, 3);
        Assert.Equal(200f, lTarget.rect.width, 3);
        Assert.False(lDone);
        // By 0.3 s the group has ended and the action has run. Height is still 100, not 40, so
        // with these arguments only the width changes.
        PlayerLoop.Run(0.2f);
        Assert.Equal(50f, lTarget.anchoredPosition.y, 3);
        Assert.Equal(300f, lTarget.rect.width, 3);
        Assert.Equal(100f, lTarget.rect.height, 3);
        Assert.True(lDone);
    }
}
