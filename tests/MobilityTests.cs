/*
 * Tests MobilityModule and DynamicScreenModule. The parsing tests feed cJourneys and a timesheet
 * straight to the text readers. One test answers a computed itinerary from a local file, and the
 * last two start the kiosk on the test site through StartKiosk. Each instance owns a temporary
 * folder and resets PlayerLoop on creation and disposal, so no loop state carries over between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class MobilityTests : IDisposable
{
    private const string cJourneys = "{\"from\":{\"type\":\"ADDRESS\",\"name\":\"Gare\",\"lat\":45.19,\"lon\":5.71,\"city\":\"Grenoble\",\"postalCode\":\"38000\"},"
        + "\"to\":{\"name\":\"Musée\",\"lat\":45.2,\"lon\":5.73,\"city\":\"Grenoble\",\"postalCode\":\"38000\"},\"errormessagefr\":\"\","
        + "\"journeys\":[{\"modes\":[\"TRAM\",\"WALK\"],\"arrivaldatetime\":\"2026-12-11T10:40:00\",\"realstartdatetime\":\"2026-12-11T10:05:00\","
        + "\"totaltime\":2100,\"totaltimewalker\":300,\"criterion\":\"FASTEST\",\"paths\":["
        + "{\"shape\":\"_p~iF~ps|U_ulLnnqC_mqNvxq`@\",\"mode\":\"TRAM\",\"startdatetime\":\"2026-12-11T10:05:00\",\"arrivaldatetime\":\"2026-12-11T10:30:00\","
        + "\"distance\":1200.5,\"vehiclejourney\":{\"color\":\"FF8000\"}},"
        + "{\"shape\":\"\",\"mode\":\"SKATE\",\"startdatetime\":\"2026-12-11T10:30:00\",\"arrivaldatetime\":\"2026-12-11T10:40:00\",\"distance\":300}]},"
        + "{\"modes\":[],\"arrivaldatetime\":\"2026-12-11T11:00:00\",\"realstartdatetime\":\"2026-12-11T10:10:00\",\"totaltime\":3000}]}";

    /// <summary>
    /// The Guid in "N" form gives each test instance its own folder under the system temp path.
    /// </summary>
    private readonly string mRoot = Path.Combine(Path.GetTempPath(), "kiosk-mobility-" + Guid.NewGuid().ToString("N"));

    public MobilityTests()
    {
        PlayerLoop.Reset();
        Directory.CreateDirectory(mRoot);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        Directory.Delete(mRoot, true);
    }

    [Fact]
    public void JourneysAreReadWithTheirPathsModesAndTimes()
    {
        MobilityModule lModule = new GameObject("Mobility").AddComponent<MobilityModule>();

        List<MobilityModule.Itinerary> lItineraries = lModule.TextToItineraries(cJourneys);

        Assert.Equal(2, lItineraries.Count);
        MobilityModule.Itinerary lFirst = lItineraries[0];
        // A TRAM in a journey's mode list reads as BUS, while the path below keeps TRAM.
        Assert.Equal(new[] { MobilityModule.Itinerary.Mode.BUS, MobilityModule.Itinerary.Mode.WALK }, lFirst.Modes);
        // The second journey lists no mode and gets WALK.
        Assert.Equal(new[] { MobilityModule.Itinerary.Mode.WALK }, lItineraries[1].Modes);
        // totaltime 2100 s and totaltimewalker 300 s read as 35 and 5 minutes.
        Assert.Equal(TimeSpan.FromMinutes(35), lFirst.TotalTime);
        Assert.Equal(TimeSpan.FromMinutes(5), lFirst.TotalTimeWalk);
        Assert.Equal(35, (lFirst.ArrivalTime - lFirst.StartTime).TotalMinutes);
        Assert.Equal("FASTEST", lFirst.Criterion);
        Assert.Equal(5.71f, lFirst.GPSStartPoint.longitude, 4);
        Assert.Equal(45.2f, lFirst.GPSEndPoint.latitude, 4);
        Assert.Equal("Gare, 38000 Grenoble", lModule.LastResearchInfo.From.ToString());
        Assert.Same(lItineraries, lModule.LastResearch);

        MobilityModule.Path lTram = lFirst.Paths[0];
        Assert.Equal(MobilityModule.Itinerary.Mode.TRAM, lTram.Mode);
        Assert.Equal(TimeSpan.FromMinutes(25), lTram.TotalTime);
        Assert.Equal(1200.5f, lTram.Distance, 3);
        // The hex colour FF8000 becomes red 1, green 128/255 and blue 0, with full alpha.
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), lTram.Color);
        // Polyligne encodée (exemple de Google) : (38.5, -120.2), (40.7, -120.95), (43.252, -126.453).
        Assert.Equal(3, lTram.WGSPoints.Length);
        Assert.Equal(-120.2f, lTram.WGSPoints[0].longitude, 4);
        Assert.Equal(38.5f, lTram.WGSPoints[0].latitude, 4);
        Assert.Equal(-126.453f, lTram.WGSPoints[2].longitude, 4);
        Assert.Equal(43.252f, lTram.WGSPoints[2].latitude, 4);
        // The SKATE path has an unknown mode and an empty shape, so it has no points.
        Assert.Equal(MobilityModule.Itinerary.Mode.UNKNOWN, lFirst.Paths[1].Mode);
        Assert.Empty(lFirst.Paths[1].WGSPoints);
    }

    [Fact]
    public void AJourneyModeOutsideTheListIsUnknownAndItsJourneysAreRead()
    {
        // Only the first journey's WALK is swapped; the unknown BOAT gives UNKNOWN without
        // stopping the parse.
        List<MobilityModule.Itinerary> lItineraries = new GameObject("Mobility").AddComponent<MobilityModule>().TextToItineraries(cJourneys.Replace("\"WALK\"]", "\"BOAT\"]"));

        Assert.Equal(2, lItineraries.Count);
        Assert.Equal(new[] { MobilityModule.Itinerary.Mode.BUS, MobilityModule.Itinerary.Mode.UNKNOWN }, lItineraries[0].Modes);
    }

    [Fact]
    public void TimesheetsGroupDeparturesByHour()
    {
        MobilityModule lModule = new GameObject("Mobility").AddComponent<MobilityModule>();

        List<MobilityModule.TimeSheetInfos> lSheets = lModule.TextToTimesheetInfos("{\"directions\":[{\"direction\":{\"direction\":\"A\",\"display\":\"Gare\"},"
            + "\"hours\":[{\"hour\":7,\"minutes\":[{\"departure\":5},{\"departure\":35}]},{\"hour\":8,\"minutes\":[]}]}]}");

        Assert.Single(lSheets);
        Assert.Equal("A", lSheets[0].Direction);
        Assert.Equal("Gare", lSheets[0].Direction_Display);
        // MinutesByHour is keyed by the hour, and an hour with no departures is still present with
        // an empty list.
        Assert.Equal(new[] { 5, 35 }, lSheets[0].MinutesByHour[7]);
        Assert.Empty(lSheets[0].MinutesByHour[8]);
        // Text with no directions gives an empty list, not an error.
        Assert.Empty(lModule.TextToTimesheetInfos("{}"));
    }

    [Fact]
    public void ComputedItineraryIsReadTheFrameAfterTheRequest()
    {
        // Le service répond depuis un fichier : file://<dossier>/journeys.
        File.WriteAllText(Path.Combine(mRoot, "journeys"), cJourneys);
        // is_url is the temp folder as a file URI, so the request lands on the journeys file
        // written above.
        File.WriteAllText(Path.Combine(mRoot, Config.cFileName), "{\"modules\":{\"mobility\":{\"is_url\":\"" + new Uri(mRoot).AbsoluteUri + "\",\"is_key\":\"k\"}}}");
        // streamingAssetsPath must be set before Config.Load, which reads the config from there.
        Application.streamingAssetsPath = mRoot;
        Config.Load();
        MobilityModule lModule = new GameObject("Mobility").AddComponent<MobilityModule>();
        int lComputed = 0;
        lModule.ItineraryComputed += () => lComputed++;
        SearchAdressInfo lFrom = new SearchAdressInfo("Gare", "1", "ADDRESS", null, new Vector2(5.71f, 45.19f), "ADDRESS");
        SearchAdressInfo lTo = new SearchAdressInfo("Musée", "2", "ADDRESS", null, new Vector2(5.73f, 45.2f), "ADDRESS");

        lModule.CalculateItinerary(lFrom, lTo, new DateTime(2026, 12, 11), 10, 5, false, "");
        // The event is not raised during the call, only on the next frame.
        Assert.Equal(0, lComputed);
        PlayerLoop.Step();

        Assert.Equal(1, lComputed);
        Assert.Equal(2, lModule.LastResearch.Count);
    }

    /// <summary>The kiosk started on the test terrain, with DynamicScreenModule active, a 2 s timeout and two dynamic screens.</summary>
    private void StartKiosk()
    {
        string lRoot = TerrainFolder.WriteSite();
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        // Only this module is switched on here; the 2 s timeout is what the dynamic screen test
        // counts against.
        lConfig["modules"]["activation"]["DynamicScreenModule"] = JSON.Parse("true");
        lConfig["other"]["timeout"] = 2;
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        // The data file is replaced by one home menu and two screens, shown in order: "Bienvenue"
        // with a text, then "Randonnées".
        File.WriteAllText(Path.Combine(lRoot, "json-fr", "20260101_data_0.json"), "{\"menu\":[{\"id\":\"home\",\"name\":\"Accueil\"}],"
            + "\"dynamic_screen\":[{\"id\":\"s1\",\"name\":\"Bienvenue\",\"text\":\"Touchez l'écran\"},{\"id\":\"s2\",\"name\":\"Randonnées\"}]}");
        new PlayerHost().Start("EmptyApp", lRoot);
        // Three seconds is already past the timeout, so the dynamic screen may be up when a test
        // begins.
        PlayerLoop.Run(3f);
    }

    [Fact]
    public void ItineraryTracksAndFlagsTakeTheColoursOfTheirModes()
    {
        StartKiosk();
        MobilityModule.Itinerary lItinerary = new GameObject("Mobility").AddComponent<MobilityModule>().TextToItineraries(cJourneys)[0];

        lItinerary.CreateTracks();
        lItinerary.Show();

        LineRenderer lTram = lItinerary.Paths[0].TrackGO.GetComponent<LineRenderer>();
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), lTram.startColor);
        Assert.Equal(3, lTram.positionCount);
        // WorldPoints holds three points, all from the tram path, since the SKATE path has none.
        Assert.Equal(3, lItinerary.WorldPoints.Length);
        // The unknown mode's track is black; the start flag is green and the end flag red.
        Assert.Equal(Color.black, lItinerary.Paths[1].TrackGO.GetComponent<LineRenderer>().startColor);
        Assert.Equal(Color.green, lItinerary.startObj.GetComponentInChildren<Renderer>().material.color);
        Assert.Equal(Color.red, lItinerary.endObj.GetComponentInChildren<Renderer>().material.color);
        lItinerary.Hide();
        Assert.False(lTram.gameObject.activeSelf);
        Assert.False(lItinerary.endObj.activeSelf);
    }

    [Fact]
    public void DynamicScreenComesAfterTheTimeoutCyclesAndGoesOnTheNextTouch()
    {
        StartKiosk();
        // This host is never started; its Execute calls act on the app that StartKiosk launched.
        PlayerHost lPlayer = new PlayerHost();
        Assert.True(BaseApplication.GetModule(out DynamicScreenModule lModule));

        // Le délai court depuis le dernier toucher.
        lPlayer.Execute("tap 100 100");
        // After a tap the timeout runs again: 1.5 s is under 2, and one more second passes it.
        lPlayer.Execute("wait 1.5");
        Assert.DoesNotContain("Bienvenue", lPlayer.Execute("screen"));
        lPlayer.Execute("wait 1");
        string lScreen = lPlayer.Execute("screen");
        Assert.Contains("Empty/DynamicScreen/Title \"Bienvenue\"", lScreen);
        Assert.Contains("Empty/DynamicScreen/Text \"Touchez l'écran\"", lScreen);
        Assert.NotNull(GameObject.Find("DynamicScreen").transform.Find("Title").GetComponent<UnityEngine.UI.Text>().font);

        // After cDisplayTime the screen cycles to the second entry.
        lPlayer.Execute("wait " + DynamicScreenModule.cDisplayTime);
        Assert.Contains("Empty/DynamicScreen/Title \"Randonnées\"", lPlayer.Execute("screen"));
        Assert.True(Utils.IsPointerOverUIObject(false));
        Assert.False(Utils.IsPointerOverUIObject(true));

        // A single touch removes the dynamic screen at once, with no wait.
        lPlayer.Execute("tap 100 100");
        Assert.DoesNotContain("DynamicScreen", lPlayer.Execute("screen"));
        Assert.False(Utils.IsPointerOverUIObject(false));
    }
}
