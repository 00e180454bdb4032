/*
 * Drives DepartementalApp in the player through its detail pages. It checks, both in the printed
 * screen and in live Unity components, what a service fiche and a hike fiche show and do. Every
 * test calls Open first: it starts the routing server, writes the site with its photos and PDF,
 * turns on the routing, availability, journey, isochrone and simulation modules, starts the player
 * and opens a fiche from the office's list. Click joins a click, a two-second wait and a screen
 * dump into one string for the asserts to search. Find and AssertQRCode read the running scene
 * directly, so they only work while a fiche is open. Dispose stops the server and resets the
 * static screen scale.
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The detail pages of the Departemental layout through DepartementalApp in the player, on the test content
/// tests/data/dptfiches (an office listing a museum with its infos and three photos, a café with nothing, a hike on a
/// track with two photos, a walk with neither track nor photo), with the routing, availability and simulation modules
/// against the stand-in routing server.
/// </summary>
public class DptFichesTests : IDisposable
{
    /// <summary>
    /// Paths as the screen dump prints them, from the scene root to the cloned fiche prefabs. cGoto
    /// and cDescription are relative to a fiche: they are appended to cService or cRando, or passed
    /// alone to Find, which resolves from the fiche itself.
    /// </summary>
    private const string cService = "Departemental/DepartementalMenu/MainMenu/ZoneMenu/DptFicheService(Clone)/";
    private const string cRando = "Departemental/DepartementalMenu/MainMenu/ZoneMenu/DptFicheRando(Clone)/";
    private const string cGoto = "Tabs/GotoTab/Viewport/GotoTabContent/";
    private const string cDescription = "Tabs/DescriptionTab/Viewport/DescriptionTabContent/";

    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets a fresh player.
    /// </summary>
    private readonly PlayerHost mPlayer = new PlayerHost();
    /// <summary>
    /// Null until Open runs, which is why Dispose uses the null-conditional call.
    /// </summary>
    private StandInServer mServer;

    public void Dispose()
    {
        mServer?.Dispose();
        // ScreenScale is static, and one test sets it to 2. Resetting it here keeps the doubled
        // sizes out of every later test.
        DepartementalMenuManager.ScreenScale = 1;
    }

    /// <summary>The routing server, then the kiosk on the content (its photos 4, 6 and 12 px wide), and the fiche opened from the office's list.</summary>
    private string Open(string pFiche)
    {
        // The port is only known once the server has started, so the config is patched after the
        // site is written.
        mServer = RoutingTests.StartServer(out int lPort);
        string lRoot = TerrainFolder.WriteSite("dptfiches");
        // The photos are given widths 4, 6 and 12, so the width of the large image's texture tells
        // which photo it holds.
        TerrainFolder.WritePng(Path.Combine(lRoot, "photo1.png"), 10, 4);
        TerrainFolder.WritePng(Path.Combine(lRoot, "photo2.png"), 20, 6);
        TerrainFolder.WritePng(Path.Combine(lRoot, "photo3.png"), 30, 12);
        // Only a PDF header: the hike's PDF link needs a file to point at, and its content is not
        // checked here.
        File.WriteAllText(Path.Combine(lRoot, "crete.pdf"), "%PDF-1.4");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        // Replaces the whole activation object, so only these five modules are on.
        lConfig["modules"]["activation"] = JSON.Parse("{\"YouAreHerePOI\":true,\"AvailablityModule\":true,\"JourneyModule\":true,\"IsochroneModule\":true,\"SimulationModuleV2\":true}");
        // Routing goes to the local server on the port it reported, with the key that server
        // expects.
        lConfig["modules"]["routing"] = JSON.Parse("{\"ors_url\":\"http://127.0.0.1:" + lPort + "/\",\"ors_key\":\"" + RoutingTests.cKey + "\"}");
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        mPlayer.Start("DepartementalApp", lRoot);
        // Ten seconds for the app to load. The fiche is then reached as a visitor would reach it,
        // through the office's list, and only that last click's output is returned.
        mPlayer.Execute("wait 10");
        Click("Office de Grenoble");
        return Click(pFiche);
    }

    /// <summary>Clicks, lets the page settle, and gives what the player printed, then the screen.</summary>
    private string Click(string pTarget)
    {
        // The outputs of the three commands are concatenated, so a caller can search both the log
        // lines, such as the routing trace, and the layout paths of the screen dump.
        return mPlayer.Execute("click " + pTarget) + mPlayer.Execute("wait 2") + mPlayer.Execute("screen");
    }

    /// <summary>The component T at pPath in the open fiche of class TFiche.</summary>
    private static T Find<TFiche, T>(string pPath) where TFiche : Component where T : Component
    {
        // FindObjectOfType takes the first active TFiche and transform.Find resolves pPath from
        // it. If the fiche or the path is missing, this fails with a NullReferenceException rather
        // than an assertion.
        return UnityEngine.Object.FindObjectOfType<TFiche>().transform.Find(pPath).GetComponent<T>();
    }

    /// <summary>The QR code of the popup shows pUrl (black on white, 87 px, as DptQRPopup draws it).</summary>
    private static void AssertQRCode(string pUrl)
    {
        // Draws the expected code with the same utility and parameters, then compares every pixel,
        // so a different URL, colour or size fails.
        Color[] lExpected = Utils.StringToQRCode(pUrl, Color.white, Color.black, 87).texture.GetPixels();
        Assert.Equal(lExpected, Find<DptQRPopup, Image>("QRCode").sprite.texture.GetPixels());
    }

    [Fact]
    public void AServiceFicheShowsItsInfosServicesAndPhotos()
    {
        string lFiche = Open("Musée de Grenoble");
        Assert.Contains(cService + "AdressLine/Text \"38000 Grenoble\"", lFiche);
        Assert.Contains(cService + "Type \"Musée\"", lFiche);
        Assert.Contains(cService + "Dispo/Text \"Ouvert\"", lFiche);
        Assert.Contains(cService + cDescription + "Description \"Un musée des beaux-arts.\"", lFiche);
        Assert.Contains(cService + cDescription + "FirstInfos/Column1/Phone/PhoneValue \"04 76 63 44 44\"", lFiche);
        Assert.Contains(cService + cDescription + "FirstInfos/Column2/OpeningText \"Tous les jours sauf le mardi, 10h-18h30\"", lFiche);
        Assert.Contains(cService + cDescription + "SecondInfos/Column1/PricesText \"Plein tarif 8 €\"", lFiche);
        Assert.Contains(cService + cDescription + "SecondInfos/Column2/LanguageValue \"Français • Anglais\"", lFiche);

        // Services and equipment in a grid of four 225 px columns, 20 px apart.
        Transform lEquipments = Find<DptFicheService, Transform>("Tabs/ServicesTab/Viewport/VerticalLayout/Equipments");
        // The first three equipments in child order, each read from the Text of its item.
        Assert.Equal(new[] { "Parking", "Ascenseur", "Vestiaire" }, Array.ConvertAll(new[] { 0, 1, 2 }, i => lEquipments.GetChild(i).GetComponentInChildren<Text>().text));
        // Index 2 in a four-column grid stays on the first row, at x = 2 × (225 + 20) = 490.
        Assert.Equal(new Vector2(490, 0), ((RectTransform)lEquipments.GetChild(2)).anchoredPosition);
        Assert.Contains(cService + "Tabs/ServicesTab/Viewport/VerticalLayout/Services/InfoItem(Clone)/Text \"Visites guidées\"", lFiche);

        // The first photo large with its credits, the three as thumbnails; a thumbnail shows its photo large.
        string lViewer = cService + cDescription + "MediaViewer/";
        Transform lGrid = Find<DptFicheService, Transform>(cDescription + "MediaViewer/GridPart");
        Assert.Equal(3, lGrid.childCount);
        // A large image 4 px wide shows it holds photo 1.
        Assert.Equal(4, Find<DptFicheService, RawImage>(cDescription + "MediaViewer/Full/Image").texture.width);
        Assert.Contains(lViewer + "Full/Credits \"Photo 1\"", lFiche);
        RectTransform lSecond = (RectTransform)lGrid.GetChild(1);
        // The second thumbnail is on the first row, 120 px from the first.
        Assert.Equal(new Vector2(120, 0), lSecond.anchoredPosition);
        // Invokes the thumbnail's handler directly instead of clicking through the player, then
        // dumps the screen to read the new credits.
        lSecond.GetComponent<Button>().onClick.Invoke();
        Assert.Contains(lViewer + "Full/Credits \"Photo 2\"", mPlayer.Execute("screen"));
        // Width 6 identifies photo 2.
        Assert.Equal(6, Find<DptFicheService, RawImage>(cDescription + "MediaViewer/Full/Image").texture.width);
    }

    [Fact]
    public void GotoButtonsDrawTheJourneyWithItsDurationAndDistance()
    {
        string lFiche = Open("Musée de Grenoble");
        // Before any journey, the smallest zones around the kiosk that hold the museum (300 m away).
        Assert.Contains(cService + cGoto + "Distances/Walk/Value \"5 min\"", lFiche);
        Assert.Contains(cService + cGoto + "Distances/Car/Value \"5 min\"", lFiche);
        Assert.Contains(cService + cGoto + "Distances/Distance/Value \"1 km\"", lFiche);
        Assert.Contains(cService + cGoto + "Adresse/AddressText \"5 place de Lavalette\\n38000 Grenoble\"", lFiche);

        // Switches to the Goto tab, where the mode buttons are.
        Click(cService + "Tabs/Buttons/GotoButton");
        string lWalk = Click(cService + cGoto + "Distances/Walk");
        // The routing server answers 300 m in 216 s. That is 3.6 min, shown as "4 min", and 300 m
        // shows as "0.3km"; both replace the zone values.
        Assert.Contains("Itinéraire FootWalking vers /dpt_offices/grenoble/musee : 300 m, 216 s", lWalk);
        Assert.Contains("line Journey FootWalking /dpt_offices/grenoble/musee", lWalk);
        Assert.Contains(cService + cGoto + "Distances/Walk/Value \"4 min\"", lWalk);
        Assert.Contains(cService + cGoto + "Distances/Distance/Value \"0.3km\"", lWalk);
        Assert.Equal(new Color(230 / 255f, 120 / 255f, 0), Find<DptFicheService, Image>(cGoto + "Distances/Walk/Icon").color);

        // By car: its journey alone on the map; back to the walk, the journey already computed is shown again.
        string lCar = Click(cService + cGoto + "Distances/Car");
        // The car journey replaces the walk on the map and shows its own duration.
        Assert.Contains(cService + cGoto + "Distances/Car/Value \"1 min\"", lCar);
        Assert.Contains("line Journey DrivingCar /dpt_offices/grenoble/musee", lCar);
        Assert.DoesNotContain("line Journey FootWalking", lCar);
        string lAgain = Click(cService + cGoto + "Distances/Walk");
        // No new "Itinéraire" line means no second request. The walk journey computed earlier is
        // reused and only redrawn.
        Assert.DoesNotContain("Itinéraire", lAgain);
        Assert.Contains("line Journey FootWalking", lAgain);
        Assert.DoesNotContain("line Journey DrivingCar", lAgain);
    }

    [Fact]
    public void QRPopupsShowTheLinkOfTheirTypeAndClose()
    {
        Open("Musée de Grenoble");
        string lPopup = Click(cService + cDescription + "FirstInfos/Column1/Web/WebButton");
        Assert.Contains("Departemental/DptQRPopup(Clone)/Title \"Musée de Grenoble\"", lPopup);
        Assert.Contains("Departemental/DptQRPopup(Clone)/Description \"Le site sur votre téléphone\"", lPopup);
        // The Web button encodes the museum's site URL taken from the content.
        AssertQRCode("https://musee.example");
        // Close removes the popup from the scene, so its path is absent from the next dump.
        Assert.DoesNotContain("DptQRPopup", Click("Departemental/DptQRPopup(Clone)/Close"));

        // The destination: a geo: link to the museum, at Lambert-93 (920100, 6579900).
        lPopup = Click(cService + cGoto + "ViewButton");
        Assert.Contains("Departemental/DptQRPopup(Clone)/Description \"L'itinéraire sur votre téléphone\"", lPopup);
        // GetGeoQRCode builds the link from the node. The expected value is rebuilt separately
        // from the museum's Lambert-93 position.
        string lGeo = Conversion.GetGeoQRCode(DataManager.GetInstance().GetNode("musee"));
        GPSCoords lMuseum = Conversion.Lambert93ToWGS84(new GPSCoords(920100, 6579900));
        // InvariantCulture keeps a decimal point in both numbers whatever the machine's culture; a
        // French comma would clash with the comma that separates them.
        Assert.Equal("geo:" + lMuseum.latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lMuseum.longitude.ToString(System.Globalization.CultureInfo.InvariantCulture), lGeo);
        AssertQRCode(lGeo);

        // The hike's PDF and GPX.
        Click("Departemental/DptQRPopup(Clone)/Close");
        // Back returns to the office's list, from which the hike is opened.
        Click("Departemental/DepartementalMenu/NavigationButtons/BackButton");
        Click("Sentier des crêtes");
        // The expected PDF and GPX links are read from the hike's own content node rather than
        // written out.
        JSONNode lHike = DataManager.GetInstance().GetNode("crete").ContentNode;
        Assert.Contains("DptQRPopup(Clone)/Description \"Le PDF sur votre téléphone\"", Click(cRando + cDescription + "InfosLine/DownloadButtons/PDFButton"));
        AssertQRCode(lHike["pdf"]);
        Click("Departemental/DptQRPopup(Clone)/Close");
        Assert.Contains("DptQRPopup(Clone)/Title \"Sentier des crêtes\"", Click(cRando + cDescription + "InfosLine/DownloadButtons/GPXButton"));
        Assert.Contains("DptQRPopup(Clone)/Description \"La trace GPX sur votre téléphone\"", mPlayer.Execute("screen"));
        AssertQRCode(lHike["gpx"]);
    }

    [Fact]
    public void AHikeFicheShowsItsInfosAndProfileAndSimulatesTheWalk()
    {
        string lFiche = Open("Sentier des crêtes");
        // Distance and elevation are checked against this track's computed values, not against
        // fixed numbers.
        Track lTrack = (Track)DataManager.GetInstance().GetNode("crete").MapObject;
        string lGrid = cRando + cDescription + "InfosLine/IconesGrid/";
        Assert.Contains(lGrid + "DifficultyBloc/Title \"Moyenne\"", lFiche);
        // Split yields one more piece than there are occurrences, so subtracting one counts them:
        // two lit marks and two unlit ones.
        Assert.Equal(2, lFiche.Split(lGrid + "DifficultyBloc/Notation/On").Length - 1);
        Assert.Equal(2, lFiche.Split(lGrid + "DifficultyBloc/Notation/Off").Length - 1);
        Assert.Contains(lGrid + "Duration_ImageAndTextBloc/Text \"2h30\"", lFiche);
        Assert.Contains(lGrid + "TrackType_ImageAndTextBloc/Text \"Boucle\"", lFiche);
        // Distance and elevation left to the track: its length, and its highest less its lowest altitude.
        Assert.Contains(lGrid + "Distance_ImageAndTextBloc/Text \"" + lTrack.Distance.ToString("0.0") + "km\"", lFiche);
        Assert.Contains(lGrid + "Denivelation_ImageAndTextBloc/Text \"" + Mathf.RoundToInt(lTrack.maxAltitude - lTrack.minAltitude) + "m\"", lFiche);
        Assert.Contains(cRando + "ElevationProfil/Chart/MaxAltitude \"" + Mathf.RoundToInt(lTrack.maxAltitude) + " m\"", lFiche);
        Assert.Contains(cRando + "ElevationProfil/Chart/MinAltitude \"" + Mathf.RoundToInt(lTrack.minAltitude) + " m\"", lFiche);
        // There is no pointer before the simulation starts.
        Assert.DoesNotContain("GraphPointer", lFiche);

        // Play: the walker goes; the pointer on the 900x150 profile is at the part walked, at the walker's altitude.
        BaseApplication.GetModule(out SimulationModuleV2 lSimulation);
        string lButtons = cRando + "ElevationProfil/ButtonZone/";
        // The first Play starts the walk at x1.
        Assert.Contains(lButtons + "SpeedText \"x1\"", Click(lButtons + "Play"));
        // Pausing freezes animationFrac and CurrentElevation, so the pointer can be compared with
        // them.
        Click(lButtons + "Deco/Pause");
        Assert.True(lSimulation.Paused);
        RectTransform lPointer = Find<DptFicheRando, RectTransform>("ElevationProfil/GraphZone/GraphPointer");
        // Altitude normalised between the track's lowest and highest points: the lowest gives 0,
        // the highest 1.
        float lHeight = (lSimulation.CurrentElevation - lTrack.minAltitude) / (lTrack.maxAltitude - lTrack.minAltitude);
        // The formula puts fraction f at 900 × (f − 0.5): 0 gives −450, halfway gives 0, the end
        // gives 450. The height maps the same way onto 150, from −75 to 75.
        Assert.Equal(900 * (lSimulation.animationFrac - 0.5f), lPointer.anchoredPosition.x, 2);
        Assert.Equal(150 * (lHeight - 0.5f), lPointer.anchoredPosition.y, 2);
        Assert.Equal(lSimulation.CurrentElevation.ToString("0 m"), lPointer.Find("Altitude").GetComponent<Text>().text);
        Assert.Equal("0.1 km", lPointer.Find("Distance").GetComponent<Text>().text);
        // A second passes while paused, and the covered distance must still be the 0.1 km shown.
        mPlayer.Execute("wait 1");
        Assert.Equal(0.1f, lSimulation.CoveredDistanceInKilometers, 2);

        // Pause again goes on; Play while walking doubles the speed, up to x16 then back to x1.
        Click(lButtons + "Deco/Pause");
        // The previous Pause resumed the walk, so Play while walking doubles the speed to x2.
        Assert.Contains(lButtons + "SpeedText \"x2\"", Click(lButtons + "Play"));
        Assert.Equal(2f, lSimulation.speedFactor);
        mPlayer.Execute("click " + lButtons + "Play");
        // Three more Plays take x2 to x4, x8 and x16.
        mPlayer.Execute("click " + lButtons + "Play");
        mPlayer.Execute("click " + lButtons + "Play");
        Assert.Equal(16f, lSimulation.speedFactor);
        // One more Play past x16 wraps back to x1.
        Assert.Contains(lButtons + "SpeedText \"x1\"", mPlayer.Execute("click " + lButtons + "Play") + mPlayer.Execute("screen"));

        // At the end of the track the walk stops and the pointer goes.
        Click(lButtons + "Play");
        // Two Plays from x1 leave the walk at x4 before the five-second wait.
        Click(lButtons + "Play");
        string lEnd = mPlayer.Execute("wait 5") + mPlayer.Execute("screen");
        // At the end of the track the simulation stops by itself and the pointer is removed.
        Assert.False(lSimulation.isPlaying);
        Assert.DoesNotContain("GraphPointer", lEnd);
    }

    [Fact]
    public void ResizingThePanelResizesTheOpenFiche()
    {
        Open("Musée de Grenoble");
        DptFicheService lFiche = UnityEngine.Object.FindObjectOfType<DptFicheService>();
        Assert.Equal(new Vector2(1000, 840), lFiche.RectTr.rect.size);
        // ResizeMenuButton toggles the panel, and the open fiche follows its width.
        Click("Departemental/DepartementalMenu/MainMenu/ResizeMenuButton");
        Assert.Equal(new Vector2(308, 840), lFiche.RectTr.rect.size);
        Assert.Equal(300f, Find<DptFicheService, RectTransform>("Tabs/DescriptionTab").rect.width);
        // The large photo keeps a 16:9 frame: 288 × 9 / 16 = 162.
        Assert.Equal(new Vector2(288, 162), Find<DptFicheService, RectTransform>(cDescription + "MediaViewer/Full").rect.size);
        // One column of services and thumbnails: three thumbnails a row.
        Transform lEquipments = Find<DptFicheService, Transform>("Tabs/ServicesTab/Viewport/VerticalLayout/Equipments");
        // Narrow means one column, so the third equipment moves down two rows of 30 px with 20 px
        // between them: y = −2 × 50 = −100.
        Assert.Equal(new Vector2(0, -100), ((RectTransform)lEquipments.GetChild(2)).anchoredPosition);
        // The third thumbnail still shares the first row, at x 200.
        Assert.Equal(new Vector2(200, 0), ((RectTransform)Find<DptFicheService, Transform>(cDescription + "MediaViewer/GridPart").GetChild(2)).anchoredPosition);

        Click("Departemental/DepartementalMenu/MainMenu/ResizeMenuButton");
        Assert.Equal(new Vector2(1000, 840), lFiche.RectTr.rect.size);
        // Wide again, the four-column layout returns.
        Assert.Equal(new Vector2(490, 0), ((RectTransform)lEquipments.GetChild(2)).anchoredPosition);

        // A fiche opened in the narrow panel is narrow.
        Click("Departemental/DepartementalMenu/MainMenu/ResizeMenuButton");
        // The panel is narrow again before the café is opened.
        Click("Departemental/DepartementalMenu/NavigationButtons/BackButton");
        Click("Café des arts");
        // The café fiche, created after the resize, starts at the narrow size.
        Assert.Equal(new Vector2(308, 840), UnityEngine.Object.FindObjectOfType<DptFicheService>().RectTr.rect.size);
    }

    [Fact]
    public void ServicesAndEquipmentsAreAsHighAsTheirRows()
    {
        Open("Musée de Grenoble");
        RectTransform lServices = Find<DptFicheService, RectTransform>("Tabs/ServicesTab/Viewport/VerticalLayout/Services");
        RectTransform lEquipments = Find<DptFicheService, RectTransform>("Tabs/ServicesTab/Viewport/VerticalLayout/Equipments");
        // Wide: two services and three equipments, one row of 30 px each.
        Assert.Equal(30f, lServices.rect.height);
        // Wide, each list is one row of 30 px.
        Assert.Equal(30f, lEquipments.rect.height);
        Click("Departemental/DepartementalMenu/MainMenu/ResizeMenuButton");
        // Narrow, one item per row with 20 px between rows: services 2 × 30 + 20 = 80, equipments
        // 3 × 30 + 2 × 20 = 130.
        Assert.Equal(80f, lServices.rect.height);
        Assert.Equal(130f, lEquipments.rect.height);
    }

    [Fact]
    public void AtAScreenScaleOfTwoTheFichesOpenWideInTheWidePanel()
    {
        // Set before Open so the fiches are built at that scale; Dispose restores 1.
        DepartementalMenuManager.ScreenScale = 2;
        Open("Musée de Grenoble");
        // Every dimension doubles: 1000 × 840 becomes 2000 × 1680.
        Assert.Equal(new Vector2(2000, 1680), UnityEngine.Object.FindObjectOfType<DptFicheService>().RectTr.rect.size);
        Click("Departemental/DepartementalMenu/NavigationButtons/BackButton");
        Click("Sentier des crêtes");
        Assert.Equal(new Vector2(2000, 1680), UnityEngine.Object.FindObjectOfType<DptFicheRando>().RectTr.rect.size);
    }

    [Fact]
    public void FichesWithoutPhotosOrTrackShowNeither()
    {
        string lCafe = Open("Café des arts");
        Assert.Contains(cService + "Title \"Café des arts\"", lCafe);
        // Without photos there is no media viewer in the scene, and without services or equipments
        // there is no services tab.
        Assert.DoesNotContain("MediaViewer", lCafe);
        Assert.DoesNotContain("ServicesTab", lCafe);
        // Nothing reports an error while the fiche is built without those parts.
        Assert.DoesNotContain("Error", lCafe);

        Click("Departemental/DepartementalMenu/NavigationButtons/BackButton");
        string lWalk = Click("Balade en ville");
        Assert.Contains(cRando + "Title \"Balade en ville\"", lWalk);
        Assert.DoesNotContain("MediaViewer", lWalk);
        // A walk without a track has no elevation profile.
        Assert.DoesNotContain("ElevationProfil", lWalk);
        Assert.DoesNotContain("Error", lWalk);
    }
}
