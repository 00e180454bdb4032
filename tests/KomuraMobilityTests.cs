/*
 * Runs EmptyApp with the Komura template and MobilityModule against a local InstantSystem server
 * started through TransportTests. It checks what dropping the screen's pin does. Start writes the
 * site, an empty network to serve, a content file with one mobility line, and a config with the
 * server URL, the kiosk position and a three-second timeout. Drag converts a Lambert-93 point to
 * world, projects it onto the terrain and then to screen pixels, and drags the pin there. Pin
 * reads the pin's RectTransform. The tests cover a journey on foot, a drop back on the panel, a
 * stopped server and the timeout.
 */
using System;
using System.IO;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The Komura mobility screen in EmptyApp (MobilityModule, template Komura, a 3 s timeout): its pin dropped on the map
/// asks stubs/Servers/InstantSystem, started here as TransportTests does, for the journey from the kiosk. The kiosk and
/// the drop point lie on the test terrain's north-west tile, 283 m apart.
/// </summary>
public class KomuraMobilityTests : IDisposable
{
    private const string cScreen = "Empty/Komura_Mobility(Clone)/";
    private const string cItinerary = cScreen + "Panel/Result/Itineraries/Komura_MobilityItinerary(Clone)/";
    /// <summary>
    /// The pin's starting screen point; tests expect the pin back at this anchored position after
    /// each return.
    /// </summary>
    private const string cPin = "1670 540";

    /// <summary>
    /// Used only to start and stop the server; Dispose stops it.
    /// </summary>
    private readonly TransportTests mServers = new TransportTests();
    private readonly PlayerHost mPlayer = new PlayerHost();

    public void Dispose()
    {
        mServers.Dispose();
    }

    /// <summary>The site, with the mobility lines in the content, and the stand-in; returns the screen once started.</summary>
    private string Start()
    {
        string lRoot = TerrainFolder.WriteSite();
        // The served folder sits beside the site and holds only an empty network.
        string lServed = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(lRoot), "served")).FullName;
        File.WriteAllText(Path.Combine(lServed, "network.json"), "{\"lines\":[],\"stopAreas\":[]}");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        lConfig["modules"]["activation"] = JSON.Parse("{\"MobilityModule\":true}");
        // Serve starts the server on that folder and returns its port, which goes into the
        // mobility URL.
        lConfig["modules"]["mobility"]["is_url"] = "http://127.0.0.1:" + mServers.Serve("InstantSystem", lServed) + "/v3/networks/1";
        lConfig["modules"]["mobility"]["is_key"] = "k";
        lConfig["other"]["template"] = "Komura";
        lConfig["other"]["timeout"] = 3;
        // The kiosk in Lambert-93. It is also the mobility line's first point and the start the
        // journey is checked against.
        lConfig["other"]["TabCoord"] = JSON.Parse("[920050, 6579950]");
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        // Content with a home menu and a mobility menu holding one LineString.
        File.WriteAllText(Path.Combine(lRoot, "json-fr", "20260101_data_0.json"), "{\"menu\":[{\"id\":\"home\",\"name\":\"Accueil\"}],\"mobility\":[{\"id\":\"mobility_lines\","
            + "\"name\":\"Lignes\",\"menu\":[{\"id\":\"ligne1\",\"name\":\"Ligne 1\",\"behaviour\":{\"world\":{\"geometry\":{\"type\":\"LineString\","
            + "\"coordinates\":[[920050,6579950],[920300,6579700],[920550,6579450]]}}}}]}]}");
        mPlayer.Start("EmptyApp", lRoot);
        return mPlayer.Execute("wait 5") + mPlayer.Execute("screen");
    }

    /// <summary>Drags the pin from pFrom to the place on the screen of the Lambert-93 point (or to pTo), then a second passes.</summary>
    private string Drag(string pFrom, int pX, int pY, string pTo = null)
    {
        // Lambert-93 to world, then projected vertically onto the terrain so the screen point
        // falls on the ground.
        Vector3 lWorld = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(BaseApplication.GetInstance().CoordSystem.GPSToWorld(new GPSCoords(pX, pY)));
        Vector3 lScreen = BaseApplication.GetInstance().CameraMgr.WorldToScreenPoint(lWorld);
        // ?? binds looser than +, so pTo, when given, replaces the whole computed "x y"; pX and pY
        // are then unused.
        return mPlayer.Execute("drag " + pFrom + " " + (pTo ?? (int)lScreen.x + " " + (int)lScreen.y)) + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
    }

    private static RectTransform Pin()
    {
        return (RectTransform)BaseApplication.GetInstance().MainCanvas.transform.Find("Komura_Mobility(Clone)/Pin");
    }

    [Fact]
    public void TheScreenOpensWithThePinAndTheMobilityLines()
    {
        string lScreen = Start();

        Assert.Contains(cScreen + "Pin", lScreen);
        Assert.DoesNotContain(cScreen + "Panel/Result", lScreen);
        Assert.Contains("map Track /mobility/mobility_lines/ligne1 at (2.3, 1.5, -2.3)", lScreen);
    }

    [Fact]
    public void ThePinDroppedOnTheMapGivesTheJourneyOnFootFromTheKioskWithItsTrackAndFlags()
    {
        Start();

        string lScreen = Drag(cPin, 920250, 6579750);

        Assert.True(BaseApplication.GetModule(out MobilityModule lModule));
        MobilityModule.Itinerary lJourney = Assert.Single(lModule.LastResearch);
        // De la borne à l'épingle posée sur la carte, au millième de degré près.
        GameObject lDropped = (GameObject)typeof(DragAndDropPin).GetField("ObjOnMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pin().GetComponent<DragAndDropPin>());
        GPSCoords lTo = BaseApplication.GetInstance().CoordSystem.WorldToGPS(lDropped.transform.position);
        GPSCoords[] lWgs = { Conversion.Lambert93ToWGS84(new GPSCoords(920050, 6579950)), Conversion.Lambert93ToWGS84(lTo), lJourney.GPSStartPoint, lJourney.GPSEndPoint };
        // Compares the kiosk with the journey's start and the drop point with its end, each
        // coordinate within 0.0006 degrees.
        for (int i = 0; i < 2; i++)
        {
            Assert.InRange(lWgs[i + 2].longitude - lWgs[i].longitude, -0.0006, 0.0006);
            Assert.InRange(lWgs[i + 2].latitude - lWgs[i].latitude, -0.0006, 0.0006);
        }
        MobilityModule.Path lWalk = Assert.Single(lJourney.Paths);
        Assert.Equal(MobilityModule.Itinerary.Mode.WALK, lWalk.Mode);
        // The walk's distance is within 3 m of the straight line from start to end.
        Assert.InRange(lWalk.Distance - Vector2.Distance(Conversion.WGS84ToLambert93(lWgs[2]).ToVector2(), Conversion.WGS84ToLambert93(lWgs[3]).ToVector2()), -3, 3);
        // The distance matches 1.25 m/s times the time: 283 m gives about 226 s.
        Assert.InRange(lJourney.TotalTime.TotalSeconds * 1.25 - lWalk.Distance, -1, 1);
        // The journey is planned to start between four and six minutes from now.
        Assert.InRange(lJourney.StartTime, DateTime.Now.AddMinutes(4), DateTime.Now.AddMinutes(6));
        Assert.Equal(lJourney.StartTime + lJourney.TotalTime, lJourney.ArrivalTime);

        Assert.Contains(cItinerary + "Modes \"WALK\"", lScreen);
        // Minutes are rounded: 226 s is 3.77 min, shown as "4 min".
        Assert.Contains(cItinerary + "Time \"" + Math.Round(lJourney.TotalTime.TotalMinutes) + " min\"", lScreen);
        Assert.Contains("line name from " + lWalk.WorldPoints[0] + " to " + lWalk.WorldPoints[1], lScreen);
        Assert.Contains("object ItineraryFlag(Clone) at " + lJourney.startObj.transform.position, lScreen);
        Assert.Contains("object ItineraryFlag(Clone) at " + lJourney.endObj.transform.position, lScreen);
        Assert.Equal(Color.red, lJourney.endObj.GetComponentInChildren<Renderer>().material.color);
        Assert.Contains("object DragPin(Clone) at", lScreen);
    }

    [Fact]
    public void ThePinDroppedBackOnThePanelReturnsToItsPlaceAndAsksNothing()
    {
        Start();

        // 1700 300 lies on the panel; the Lambert-93 point (0, 0) is not used.
        string lScreen = Drag(cPin, 0, 0, "1700 300");

        Assert.DoesNotContain("Compute itinerary", lScreen);
        Assert.DoesNotContain("object DragPin", lScreen);
        Assert.DoesNotContain(cScreen + "Panel/Result", lScreen);
        Assert.Equal(new Vector2(1670, 540), Pin().anchoredPosition);
    }

    [Fact]
    public void WithTheStandInStoppedTheErrorIsLoggedAndThePinStillWorks()
    {
        Start();
        // Stops the server so the journey request fails.
        mServers.StopServers();

        string lScreen = Drag(cPin, 920250, 6579750);

        // The failed request is logged as a warning, not thrown.
        Assert.Contains("Warning: Erreur de la requête POST http://127.0.0.1:", lScreen);
        Assert.DoesNotContain("Exception", lScreen);
        Assert.True(BaseApplication.GetModule(out MobilityModule lModule));
        Assert.Empty(lModule.LastResearch);
        Assert.DoesNotContain("line name", lScreen);
        Vector2 lPin = Pin().anchoredPosition;
        // Drags the pin from where it now sits back onto the panel.
        lScreen = Drag((int)lPin.x + " " + (int)lPin.y, 0, 0, "1700 300");
        Assert.DoesNotContain("object DragPin", lScreen);
        Assert.Equal(new Vector2(1670, 540), Pin().anchoredPosition);
    }

    [Fact]
    public void TheTimeoutSendsTheScreenHome()
    {
        Start();
        Assert.Contains(cItinerary + "Modes \"WALK\"", Drag(cPin, 920250, 6579750));

        // Three seconds without input reach the timeout.
        string lScreen = mPlayer.Execute("wait 3") + mPlayer.Execute("screen");

        // Going home clears the result, the route line and the flags, but the mobility lines stay
        // on the map.
        Assert.Contains("Navigate to : /", lScreen);
        Assert.DoesNotContain(cScreen + "Panel/Result", lScreen);
        Assert.DoesNotContain("line name", lScreen);
        Assert.DoesNotContain("ItineraryFlag", lScreen);
        Assert.Contains("map Track /mobility/mobility_lines/ligne1", lScreen);
        // The pin back in the panel, nothing left on the map.
        Assert.DoesNotContain("object DragPin", lScreen);
        Assert.Equal(new Vector2(1670, 540), Pin().anchoredPosition);
    }
}
