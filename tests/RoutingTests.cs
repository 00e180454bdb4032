using System;
using System.Collections.Generic;
using System.IO;
using ORS;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Routing (JourneyModule, IsochroneModule) against the stand-in server stubs/Servers/RoutingServer, started with a key on
/// a free port, and the hike simulation; each through EmptyApp in the player on the test content, driven as the fiches do.
/// </summary>
public class RoutingTests : IDisposable
{
    /// <summary>
    /// The server and the configuration must share this key.
    /// </summary>
    internal const string cKey = "cle-de-test";

    private readonly PlayerHost mPlayer = new PlayerHost();
    private StandInServer mServer;

    public void Dispose()
    {
        // Start can fail before the server exists, hence the null check.
        mServer?.Dispose();
    }

    /// <summary>The stand-in server, then the kiosk with these modules, pointed at the server, at the kiosk position given.</summary>
    private void Start(string pModules, string pTabCoord = "[920312, 6579687]")
    {
        // The server comes first because the configuration needs its port.
        mServer = StartServer(out int lPort);
        string lRoot = TerrainFolder.WriteSite();
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        lConfig["modules"]["activation"] = JSON.Parse(pModules);
        lConfig["modules"]["routing"] = JSON.Parse("{\"ors_url\":\"http://127.0.0.1:" + lPort + "/\",\"ors_key\":\"" + cKey + "\"}");
        lConfig["other"]["TabCoord"] = JSON.Parse(pTabCoord);
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        // Both outputs are joined so that the readiness message may come from either.
        Assert.Contains("Application prête", mPlayer.Start("EmptyApp", lRoot) + mPlayer.Execute("wait 10"));
    }

    /// <summary>The stand-in routing server on a free port, with the key cKey, once it listens.</summary>
    internal static StandInServer StartServer(out int pPort)
    {
        pPort = StandInServer.FreePort();
        return new StandInServer("RoutingServer", pPort, pPort.ToString(), cKey);
    }

    private static DataNode Node(string pId)
    {
        return DataManager.GetInstance().GetNode(pId, "fr");
    }

    [Fact]
    public void AJourneyFromTheKioskIsDrawnOnTheTerrainWithItsDistanceAndDuration()
    {
        Start("{\"JourneyModule\":true}");
        Assert.True(BaseApplication.GetModule(out JourneyModule lModule));
        List<JourneyModule.Journey> lJourneys = new List<JourneyModule.Journey>();
        int lErrors = 0;

        lModule.StartCoroutine(lModule.GetTrackFromDefaultCenter(Node("poi"), TransportProfile.FootWalking, lJourneys.Add));
        string lScreen = mPlayer.Execute("wait 1") + mPlayer.Execute("screen");

        JourneyModule.Journey lJourney = Assert.Single(lJourneys);
        Assert.Contains("line Journey FootWalking /home/poi from ", lScreen);
        Assert.InRange(lJourney.Distance, 295f, 306f); // 212 m west and 213 m north, in a straight line
        // The duration is the distance at 5 km/h, so about 300 m / 1.389 m/s ≈ 216 s.
        Assert.Equal(lJourney.Distance / (5f / 3.6f), lJourney.Duration, 0);
        Vector3 lKiosk = BaseApplication.GetInstance().CoordSystem.GPSToWorld(Config.Other.TabCoord);
        Vector3 lPoi = Node("poi").MapObject.WorldCoordinates;
        Assert.Equal(lKiosk.x, lJourney.Points[0].x, 2);
        Assert.Equal(lPoi.z, lJourney.Points[lJourney.Points.Length - 1].z, 2);
        Assert.Equal(lPoi.y, lJourney.Points[lJourney.Points.Length - 1].y, 2);
        // Journeys are cached per node and per profile, so another profile is not found.
        Assert.True(lModule.JourneyAlreadyCalculated(Node("poi"), TransportProfile.FootWalking, out JourneyModule.Journey lKnown));
        Assert.Same(lJourney.gameObject, lKnown.gameObject);
        Assert.False(lModule.JourneyAlreadyCalculated(Node("poi"), TransportProfile.DrivingCar, out lKnown));

        // A fiche destroys the track when it closes: the journey is computed again.
        UnityEngine.Object.Destroy(lJourney.gameObject);
        // Destroy takes effect only at the end of the frame, so time must pass before the check.
        mPlayer.Execute("wait 0.1");
        Assert.False(lModule.JourneyAlreadyCalculated(Node("poi"), TransportProfile.FootWalking, out lKnown));
        Assert.Null(lKnown.gameObject);

        // No journey to a node that is not on the map, nor without the server.
        lModule.StartCoroutine(lModule.GetTrackFromDefaultCenter(Node("home"), TransportProfile.FootWalking, lJourneys.Add, () => lErrors++));
        mServer.Dispose();
        lModule.StartCoroutine(lModule.GetTrackFromDefaultCenter(Node("poi"), TransportProfile.CyclingRegular, lJourneys.Add, () => lErrors++));
        Assert.DoesNotContain("line Journey", mPlayer.Execute("wait 1") + mPlayer.Execute("screen"));
        // One error comes from the node not on the map and one from the stopped server. No journey
        // is added.
        Assert.Equal(2, lErrors);
        Assert.Single(lJourneys);
    }

    [Fact]
    public void TheSmallestZoneAroundTheKioskThatHoldsANodeGivesItsTimeOrDistance()
    {
        // The kiosk 1.5 km east of the point of interest: 18 min on foot, 6 min by bike, 2 min by car.
        Start("{\"IsochroneModule\":true}", "[921600, 6579900]");
        Assert.True(BaseApplication.GetModule(out IsochroneModule lModule));

        // The value is that of the smallest zone band holding the node: 18 min on foot falls in
        // the 20 min band and 6 min by bike in the 10 min band.
        Assert.Equal("20 min", lModule.GetStringOfSmallesZoneValue(Node("poi"), IsochroneRangeType.Time, TransportProfile.FootWalking));
        Assert.Equal("10 min", lModule.GetStringOfSmallesZoneValue(Node("poi"), IsochroneRangeType.Time, TransportProfile.CyclingRegular));
        // With the last argument true, the first band shows as "< 5 min".
        Assert.Equal("< 5 min", lModule.GetStringOfSmallesZoneValue(Node("poi"), IsochroneRangeType.Time, TransportProfile.DrivingCar, true));
        Assert.Equal("2 km", lModule.GetStringOfSmallesZoneValue(Node("poi"), IsochroneRangeType.Distance, TransportProfile.DrivingCar));
        // A node with no map position gives an empty string.
        Assert.Equal("", lModule.GetStringOfSmallesZoneValue(Node("home"), IsochroneRangeType.Time, TransportProfile.FootWalking));
    }

    [Fact]
    public void TheWalkerFollowsTheHikeAtItsSpeedPausesAndEndsAtItsEnd()
    {
        Start("{\"SimulationModuleV2\":true}");
        Assert.True(BaseApplication.GetModule(out SimulationModuleV2 lModule));
        // Asking for SimulationModule returns the same V2 instance.
        Assert.True(BaseApplication.GetModule(out SimulationModule lFound));
        Assert.Same(lModule, lFound);
        Track lTrack = (Track)Node("sentier").MapObject;
        List<Vector3> lPoints = lTrack.Points;
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        int lEnded = 0;
        lModule.simulationEnded += (pSender, pArgs) => lEnded++;

        lModule.SetTrack(Node("sentier"));
        Assert.True(lModule.mProfil.activeSelf);
        lModule.Play();
        mPlayer.Execute("wait 2");

        // 50 m/s: 100 m along the first segment.
        Assert.True(lModule.isPlaying);
        Assert.Equal(0.1f, lModule.CoveredDistanceInKilometers, 2);
        // World lengths are metres times Scale. 0.1 km is 100 × Scale world units along the first
        // segment.
        float lFraction = lModule.CoveredDistanceInKilometers * 1000f * lScale / Vector3.Distance(lPoints[0], lPoints[1]);
        Vector3 lExpected = Vector3.Lerp(lPoints[0], lPoints[1], lFraction);
        Assert.Equal(lExpected.x, lModule.walker.transform.position.x, 3);
        // Elevation is the world height divided by Scale.
        Assert.Equal(lExpected.y / lScale, lModule.CurrentElevation, 1);
        Assert.Equal(lModule.CoveredDistanceInKilometers / lTrack.Distance, lModule.animationFrac, 3);

        lModule.Pause();
        mPlayer.Execute("wait 1");
        Assert.True(lModule.isPlaying && lModule.Paused);
        // A pause keeps isPlaying true and freezes the covered distance.
        Assert.Equal(0.1f, lModule.CoveredDistanceInKilometers, 2);

        // Four times faster, 200 m/s: the hike (0.9 km, with its climbs) ends in the 3 s after these 2 s; the walker stops there.
        lModule.SetSpeedFactor(4f);
        lModule.Play();
        mPlayer.Execute("wait 2");
        Assert.Equal(0, lEnded);
        // 0.1 km plus 200 m/s for 2 s gives 0.5 km.
        Assert.Equal(0.5f, lModule.CoveredDistanceInKilometers, 2);
        mPlayer.Execute("wait 3");
        Assert.Equal(1, lEnded);
        Assert.False(lModule.isPlaying);
        Assert.False(lModule.walker.activeSelf);

        lModule.UnsetTrack(Node("sentier"));
        Assert.False(lModule.mProfil.activeSelf);
    }
}
