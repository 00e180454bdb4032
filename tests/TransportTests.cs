/*
 * Writes the test site, a GTFS zip and a network JSON into a served folder, starts a file server
 * and a network server on free ports through StandInServer, writes content that points GTFSModule
 * at the zip and InstantSystemModule at the network, and starts the app in the player. Cases check
 * map objects, node times and the text of fiches and popups reached by clicking, some of them
 * again after the servers stop. mEdit lets a case alter any written file before it is served, and
 * Restart empties GTFSModule's static tables and the loaded content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SimpleJSON;
using Xunit;

/// <summary>
/// Transport data: a GTFS feed served by stubs/Servers/FileServer and an Instant System network served by
/// stubs/Servers/InstantSystem, both started here on free ports, read by GTFSModule and InstantSystemModule at the start.
/// Content: home / mobilite / bus (GTFS: line L1 both ways, line L2 whose service does not run today) and tram (Instant
/// System: line 1 both ways, on-demand zone TAD); the stops Gare, Mairie, Lycée lie on the test terrain, Mairie by the kiosk.
/// </summary>
public class TransportTests : IDisposable
{
    /// <summary>
    /// Object paths as the screen command prints them, used as prefixes in the asserts; cHours goes
    /// after cPopup to reach a popup's hour lines.
    /// </summary>
    private const string cFiche = "MenuPart/FicheTransport_Mobility(Clone)/";
    private const string cPopup = "MenuPart/WelvavioStopPointPopup(Clone)/";
    private const string cHours = "Timetable/WelvavioTimetable(Clone)/VerticalLayout/HourLine(Clone)/";
    /// <summary>
    /// Gare, Mairie and Lycée in Lambert-93, 200 m apart each way from north-west to south-east
    /// inside the visible terrain; at 128 m per unit Gare lands at (0.8, -0.8) and Lycée at (3.9,
    /// -3.9), beyond the 2.44-unit finest tile, on the south-east tile, which has no data.
    /// </summary>
    private static readonly int[][] cStops = { new[] { 920100, 6579900 }, new[] { 920300, 6579700 }, new[] { 920500, 6579500 } };

    private string mServed;
    private readonly List<StandInServer> mServers = new List<StandInServer>();
    private readonly PlayerHost mPlayer = new PlayerHost();
    private string mRoot;
    // What a case changes in a written file (a name of the GTFS zip, "network.json" or "content") before it is served.
    private Func<string, string, string> mEdit = (pFile, pText) => pText;

    /// <summary>WGS84 "lon,lat" of a Lambert-93 point.</summary>
    private static string Wgs(int pX, int pY)
    {
        // Six decimals with a point whatever the culture, so the coordinates written to the feed
        // and to the network file do not depend on the machine.
        GPSCoords lWgs = Conversion.Lambert93ToWGS84(new GPSCoords(pX, pY));
        return lWgs.longitude.ToString("0.000000", CultureInfo.InvariantCulture) + "," + lWgs.latitude.ToString("0.000000", CultureInfo.InvariantCulture);
    }

    private static string LatLon(int pStop)
    {
        // GTFS columns put latitude before longitude, so the pair that Wgs returns is swapped.
        string[] lLonLat = Wgs(cStops[pStop][0], cStops[pStop][1]).Split(',');
        return lLonLat[1] + "," + lLonLat[0];
    }

    /// <summary>Starts the stand-in server stubs/Servers/pName on the folder and gives its port.</summary>
    internal int Serve(string pName, string pFolder)
    {
        // The server gets the folder and its port as arguments; the constructor returns once the
        // port answers and throws after 30 s otherwise.
        int lPort = StandInServer.FreePort();
        mServers.Add(new StandInServer(pName, lPort, pFolder, lPort.ToString()));
        return lPort;
    }

    internal void StopServers()
    {
        // Clearing the list makes the later Dispose do nothing when a case has already stopped the
        // servers.
        mServers.ForEach(pServer => pServer.Dispose());
        mServers.Clear();
    }

    public void Dispose()
    {
        StopServers();
    }

    /// <summary>The GTFS zip: L1 (service S1, every day) with two trips out and one back, and from Gare at 15:22 on S3, whose
    /// last day is today; L2 (service S2, not today).</summary>
    private void WriteGtfs()
    {
        string lStops = "stop_id,stop_name,stop_lat,stop_lon\nS1,Gare," + LatLon(0) + "\nS2,Mairie," + LatLon(1) + "\nS3,Lycée," + LatLon(2) + "\n";
        string lShapes = "shape_id,shape_pt_lat,shape_pt_lon,shape_pt_sequence\n";
        for (int i = 0; i < 3; i++)
        {
            // SH1 goes from Gare to Lycée and SH2 the other way, one point per stop, with
            // sequences 0 to 2.
            lShapes += "SH1," + LatLon(i) + "," + i + "\nSH2," + LatLon(2 - i) + "," + i + "\n";
        }
        // T1 and T2 leave Gare at 07:00 and 08:30; T3 leaves Lycée at 17:00 and reaches Gare at
        // 17:12; T4 is L2's on S2; T5 leaves Gare at 15:22 on S3. S2 runs on no weekday and its
        // only added date is yesterday, and S3 ends today.
        Dictionary<string, string> lFiles = new Dictionary<string, string>
        {
            ["stops.txt"] = lStops,
            ["shapes.txt"] = lShapes,
            ["routes.txt"] = "route_id,route_short_name,route_long_name,route_color,route_text_color,route_sort_order\nL1,1,Gare - Lycée,E30613,FFFFFF,1\nL2,2,Navette,0055A4,FFFFFF,2\n",
            ["trips.txt"] = "route_id,service_id,trip_id,direction_id,shape_id\nL1,S1,T1,0,SH1\nL1,S1,T2,0,SH1\nL1,S1,T3,1,SH2\nL2,S2,T4,0,SH1\nL1,S3,T5,0,SH1\n",
            ["stop_times.txt"] = "trip_id,arrival_time,stop_id,stop_sequence\nT1,07:00:00,S1,1\nT1,07:05:00,S2,2\nT1,07:12:00,S3,3\nT2,08:30:00,S1,1\n"
                + "T2,08:35:00,S2,2\nT2,08:42:00,S3,3\nT3,17:00:00,S3,1\nT3,17:07:00,S2,2\nT3,17:12:00,S1,3\nT4,10:00:00,S1,1\nT4,10:10:00,S3,2\nT5,15:22:00,S1,1\n",
            ["calendar.txt"] = "service_id,monday,tuesday,wednesday,thursday,friday,saturday,sunday,start_date,end_date\n"
                + "S1,1,1,1,1,1,1,1,20200101,20991231\nS2,0,0,0,0,0,0,0,20200101,20991231\nS3,1,1,1,1,1,1,1,20200101," + DateTime.Today.ToString("yyyyMMdd") + "\n",
            ["calendar_dates.txt"] = "service_id,date,exception_type\nS2," + DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + ",1\n"
        };
        // Each entry passes through mEdit under its own file name, so a case can change one table
        // of the feed.
        using (ZipArchive lZip = ZipFile.Open(Path.Combine(mServed, "bus.zip"), ZipArchiveMode.Create))
        {
            foreach (KeyValuePair<string, string> lFile in lFiles)
            {
                using (StreamWriter lWriter = new StreamWriter(lZip.CreateEntry(lFile.Key).Open()))
                {
                    lWriter.Write(mEdit(lFile.Key, lFile.Value));
                }
            }
        }
    }

    /// <summary>network.json: line 1 (from 06:30 to 19:30 every hour out, from 07:00 back) and the zone TAD.</summary>
    private void WriteNetwork()
    {
        // One [lon,lat] list from Gare to Lycée, used as the shape of both directions.
        string lShape = string.Join(",", cStops.Select(pStop => "[" + Wgs(pStop[0], pStop[1]) + "]"));
        string lStopPoints = "";
        string lStopAreas = "";
        string[] lNames = { "Gare", "Mairie", "Lycée" };
        for (int i = 0; i < 3; i++)
        {
            string[] lLonLat = Wgs(cStops[i][0], cStops[i][1]).Split(',');
            string lPlace = "'name':'" + lNames[i] + "','lon':" + lLonLat[0] + ",'lat':" + lLonLat[1];
            // minutes is each stop's offset from its direction's departure, 0, 4 and 8; both
            // directions share these stop points, so Mairie comes at 06:34 after the first outward
            // departure at 06:30, and at 07:04 after the first return at 07:00.
            lStopPoints += (i > 0 ? "," : "") + "{'id':'SP" + i + "'," + lPlace + ",'stopArea':'SA" + i + "','minutes':" + (4 * i) + "}";
            lStopAreas += "{'id':'SA" + i + "'," + lPlace + "},";
        }
        // Three corners of a triangle, with the first repeated at the end to close the ring.
        string lZone = string.Join(",", new[] { new[] { 920350, 6579950 }, new[] { 920550, 6579950 }, new[] { 920550, 6579750 }, new[] { 920350, 6579950 } }.Select(pPoint => "[" + Wgs(pPoint[0], pPoint[1]) + "]"));
        string lNetwork = "{'lines':[{'id':'LINE1','sName':'1','lName':'Tram Gare - Lycée','color':'00A651','textColor':'FFFFFF','operatorId':'TAG','directions':["
            + "{'direction':'OUTWARD','display':'Lycée','first':'06:30','last':'19:30','every':60,'shape':[" + lShape + "],'stopPoints':[" + lStopPoints + "]},"
            + "{'direction':'RETURN','display':'Gare','first':'07:00','last':'20:00','every':60,'shape':[" + lShape + "],'stopPoints':[" + lStopPoints + "]}]},"
            + "{'id':'TAD1','sName':'TAD','lName':'Transport à la demande','color':'F7A600','textColor':'000000','operatorId':'TAG','zone':[" + lZone + "]}],"
            + "'stopAreas':[" + lStopAreas + "{'id':'FAR','name':'Loin','lon':6.5,'lat':46.5}]}";
        // Single quotes keep the literal readable and become double quotes here, which holds only
        // while no written value contains one.
        File.WriteAllText(Path.Combine(mServed, "network.json"), mEdit("network.json", lNetwork.Replace('\'', '"')));
    }

    /// <summary>
    /// Writes the site and beside it the served folder (bus.zip, network.json), serves them, writes the content, activates the
    /// two modules (stop areas followed within 100 m of the kiosk), empties the media folder and starts the app.
    /// </summary>
    private string Start(string pApp)
    {
        mRoot = TerrainFolder.WriteSite();
        // The served folder sits in the site folder beside StreamingAssets, and both servers serve
        // it.
        mServed = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(mRoot), "served")).FullName;
        WriteGtfs();
        WriteNetwork();
        string lFiles = "http://127.0.0.1:" + Serve("FileServer", mServed);
        string lIS = "http://127.0.0.1:" + Serve("InstantSystem", mServed) + "/v3/networks/1";
        string lBehaviour = "'menu_item':'SimpleMenuItem','breadcrumb':'WelvavioBreadcrumb'";
        string lLine = "'lineBhv':{'main':'FicheTransport_Mobility'," + lBehaviour + "}";
        // home, then mobilite, then bus, whose gtfs module reads the zip for routes L1 and L2, and
        // tram, whose instant-system module takes line TAG|1, zone TAD and a departures URL with a
        // {0} slot; each line node opens FicheTransport_Mobility.
        string lContent = "{'menu':[{'id':'home','name':'Accueil','behaviour':{'main':'SimpleListMenu','breadcrumb':'NoBreadcrumb'},'menu':["
            + "{'id':'mobilite','name':'Mobilité','behaviour':{'main':'SimpleListMenu'," + lBehaviour + "},'menu':["
            + "{'id':'bus','name':'Bus','behaviour':{'main':'SimpleListMenu'," + lBehaviour + "},'modules':{'gtfs':{'url':'" + lFiles + "/bus.zip','routes_id':['L1','L2']," + lLine + "}}},"
            + "{'id':'tram','name':'Tram','behaviour':{'main':'SimpleListMenu'," + lBehaviour + "},'modules':{'instant-system':{'base_url':'" + lIS + "/lines','key':'k',"
            + "'lines':['TAG|1'],'zones':['TAD']," + lLine + ",'stopsDeparture':{'base_url':'" + lIS + "/stopAreas','key':'k','completeURL':'" + lIS + "/stopAreas/{0}/departures'}}}}]}]}]}";
        // Overwrites the French content file that WriteSite copied, passing it through mEdit under
        // the key content.
        File.WriteAllText(Path.Combine(mRoot, "json-fr", "20260101_data_0.json"), mEdit("content", lContent.Replace('\'', '"')));
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(mRoot, Config.cFileName)));
        lConfig["modules"]["activation"] = JSON.Parse("{\"GTFSModule\":true,\"InstantSystemModule\":true}");
        lConfig["other"]["ISStopArea_Distance"] = 100;
        File.WriteAllText(Path.Combine(mRoot, Config.cFileName), lConfig.ToString());
        return Restart(pApp);
    }

    /// <summary>A new player process: GTFSModule's tables are empty, no content loaded.</summary>
    private string Restart(string pApp)
    {
        // GTFSModule keeps its tables in static list and dictionary fields of its nested types,
        // and these outlive a start in this process; every such field is emptied by reflection so
        // the next start builds them from nothing.
        foreach (Type lType in typeof(GTFSModule).GetNestedTypes())
        {
            foreach (FieldInfo lField in lType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                (lField.GetValue(null) as System.Collections.IList)?.Clear();
                (lField.GetValue(null) as System.Collections.IDictionary)?.Clear();
            }
        }
        DataManager.GetInstance().Reset();
        string lOutput = mPlayer.Start(pApp, mRoot) + mPlayer.Execute("wait 10");
        Assert.Contains("Application prête", lOutput);
        return lOutput + mPlayer.Execute("screen");
    }

    private string Click(params string[] pTargets)
    {
        // Each target is clicked and then given 2 s of player time; the outputs of the clicks and
        // waits are joined, and the screen is printed at the end.
        return string.Concat(pTargets.Select(pTarget => mPlayer.Execute("click " + pTarget) + mPlayer.Execute("wait 2"))) + mPlayer.Execute("screen");
    }

    [Fact]
    public void TheGtfsLinesShowOnTheMapWithTheirStops()
    {
        string lScreen = Start("EmptyApp");

        // Node ids follow the route: L1 with stop nodes L1-S1 and so on, and its return direction
        // as the child L1_return with L1_return-S2.
        Assert.Contains("map Track /home/mobilite/bus/L1 at (2.3, 1.5, -2.3)", lScreen);
        Assert.Contains("map Point /home/mobilite/bus/L1/L1-S1 at (0.8, 2.1, -0.8)", lScreen);
        Assert.Contains("map Point /home/mobilite/bus/L1/L1-S3 at (3.9, 0.0, -3.9)", lScreen);
        Assert.Contains("map Track /home/mobilite/bus/L1/L1_return at", lScreen);
        Assert.Contains("map Point /home/mobilite/bus/L1/L1_return/L1_return-S2 at", lScreen);
        Assert.Contains("map Point /home/mobilite/bus/L2/L2-S3 at", lScreen);
        // route_color E30613 becomes L1's track colour: 0xE3, 0x06 and 0x13 are 227, 6 and 19.
        Assert.Equal(new UnityEngine.Color(227f / 255f, 6f / 255f, 19f / 255f, 1f), Style.GetStyle("L1").GetColor(TrackStyle.mainColor));
        // The media folder holds only what this start wrote, because WriteSite emptied it.
        Assert.True(File.Exists(Path.Combine(MediaManager.GetInstance().MediaFolder, "created_L1.png")));
    }

    [Fact]
    public void TheGtfsLinePageListsItsStopsAndAStopPopupShowsTodaysHours()
    {
        Start("BrirelioApp");

        string lPage = Click("Mobilité", "Bus", "Gare - Lycée");
        Assert.Contains(cFiche + "Name \"Gare - Lycée\"", lPage);
        int lFirst = lPage.IndexOf("FicheTransport_MobilityStop(Clone)/Button/Name \"Gare\"");
        // In the outward direction the stops come in stop_times order: Gare, Mairie, Lycée.
        Assert.True(lFirst > 0 && lFirst < lPage.IndexOf("Button/Name \"Mairie\"") && lPage.IndexOf("Button/Name \"Mairie\"") < lPage.IndexOf("Button/Name \"Lycée\""));
        Assert.Contains("map Point /home/mobilite/bus/L1/L1-S2", lPage);

        string lPopup = Click("Gare");
        Assert.Contains(cPopup + "Name \"Gare\"", lPopup);
        // Gare's times today are 07:00 (T1), 08:30 (T2), 15:22 (T5) and 17:12 (T3's arrival),
        // grouped by hour with their minutes.
        Assert.Contains(cPopup + cHours + "Hour \"7h\"", lPopup);
        Assert.Contains(cPopup + cHours + "MinutesGrid/Minute(Clone) \"30\"", lPopup);
        Assert.Contains(cFiche + "Scroll/Content/Stops/WelvavioTimetable(Clone)/VerticalLayout/HourLine(Clone)/Hour \"8h\"", lPopup);

        // SwitchDirection shows L1_return, whose stops run from Lycée to Gare.
        string lReturn = Click("Brirelio/BrirelioMenu/" + cFiche + "SwitchDirection");
        Assert.True(lReturn.IndexOf("Button/Name \"Lycée\"") < lReturn.IndexOf("Button/Name \"Gare\""));
        Assert.Contains("map Track /home/mobilite/bus/L1/L1_return", lReturn);
        Assert.Contains(cPopup + "Name \"Mairie\"", Click("Mairie"));
        Assert.DoesNotContain(cPopup, Click("Brirelio/BrirelioMenu/NavButtons/Home"));
    }

    [Fact]
    public void AServiceNotRunningTodayGivesNoTimes()
    {
        Start("BrirelioApp");

        // Navette is L2's long name; its Gare popup still opens even though there are no times.
        string lPopup = Click("Mobilité", "Bus", "Navette", "Gare");

        Assert.Contains(cPopup + "Name \"Gare\"", lPopup);
        Assert.DoesNotContain("Hour", lPopup);
        Assert.Equal(0, DataManager.GetInstance().GetNode("L2-S1").ContentNode["times"].Count);
    }

    [Fact]
    public void AServiceOnTheLastDayOfItsCalendarRunsToday()
    {
        // S3's end date is today and still counts: the third hour at Gare is 15, from T5 at 15:22.
        Start("EmptyApp");
        // Gare: 7h, 8h, 15h (S3), 17h.
        Assert.Equal(15, DataManager.GetInstance().GetNode("L1-S1").ContentNode["times"][2]["hour"].AsInt);
    }

    /// <summary>
    /// Routes L10 (before L1, whose id it holds) and "Navette, centre" (quoted), L2's trip without direction, a trip of L1
    /// from Gare at 25:10, S3 removed today, and a second node (car) on the same feed, so with the same route ids.
    /// </summary>
    [Fact]
    public void EachRouteOfAFeedWithQuotesLateTimesRemovalsAndRepeatedIdsComesWithItsTimes()
    {
        // routes gets L10, whose id starts with L1, before L1, and Navette becomes the quoted
        // "Navette, centre" with a comma inside; trips gets T4 without direction_id and a new T6
        // on S1; stop_times gets T6 leaving Gare at 25:10; calendar_dates removes S3 today (type
        // 2); in content the regex copies the bus object, up to the comma before tram, as a car
        // node inserted before tram on the same zip.
        mEdit = (pFile, pText) => pFile switch
        {
            "routes.txt" => pText.Replace("\nL1,", "\nL10,10,Express,000000,FFFFFF,3\nL1,").Replace("Navette", "\"Navette, centre\""),
            "trips.txt" => pText.Replace("T4,0", "T4,") + "L1,S1,T6,0,SH1\n",
            "stop_times.txt" => pText + "T6,25:10:00,S1,1\n",
            "calendar_dates.txt" => pText + "S3," + DateTime.Today.ToString("yyyyMMdd") + ",2\n",
            "content" => pText.Insert(pText.IndexOf("{\"id\":\"tram\""), Regex.Match(pText, "\\{\"id\":\"bus\".*?,(?=\\{\"id\":\"tram\")").Value.Replace("\"bus\"", "\"car\"").Replace("Bus", "Car")),
            _ => pText
        };

        string lScreen = Start("EmptyApp");
        Assert.Equal("Gare - Lycée", DataManager.GetInstance().GetNode("L1").Name);
        Assert.Equal("Navette, centre", DataManager.GetInstance().GetNode("L2").Name);
        Assert.Contains("map Point /home/mobilite/bus/L2/L2-S3 at", lScreen);
        Assert.NotNull(DataManager.GetInstance().GetNode("car"));
        // Gare: 25:10 at 1h, 7h, 8h, 17h; not S3's 15h.
        Assert.Equal("[{\"hour\":1,\"minutes\":[10]},{\"hour\":7,\"minutes\":[0]},{\"hour\":8,\"minutes\":[30]},{\"hour\":17,\"minutes\":[12]}]",
            DataManager.GetInstance().GetNode("L1-S1").ContentNode["times"].ToString());
    }

    [Fact]
    public void TheInstantSystemLineAndZoneShowOnTheMapAndAStopPopupShowsItsTimes()
    {
        Start("BrirelioApp");

        string lList = Click("Mobilité", "Tram");
        Assert.Contains("map Track /home/mobilite/tram/LINE1 at (2.3, 1.5, -2.3)", lList);
        Assert.Contains("map Zone /home/mobilite/tram/TAD1 at", lList);

        string lPopup = Click("Tram Gare - Lycée", "Mairie");
        Assert.Contains(cFiche + "DirectionBloc/Direction \"Lycée\"", lPopup);
        Assert.Contains(cPopup + "Name \"Mairie\"", lPopup);
        // Mairie comes 4 min after each outward departure from 06:30 to 19:30, so from 06:34 to
        // 19:34: no 20h, and 34 as a minute.
        Assert.Contains(cPopup + cHours + "Hour \"6h\"", lPopup);
        Assert.Contains(cPopup + cHours + "Hour \"19h\"", lPopup);
        Assert.DoesNotContain(cPopup + cHours + "Hour \"20h\"", lPopup);
        Assert.Contains(cPopup + cHours + "MinutesGrid/Minute(Clone) \"34\"", lPopup);
    }

    [Fact]
    public void InstantSystemGivesTheNextDeparturesOfTheStopAreasNearTheKiosk()
    {
        Start("EmptyApp");
        Assert.True(BaseApplication.GetModule(out InstantSystemModule lModule));
        List<InstantSystemModule.DepartureInfos> lInfos = null;

        // One minute back, so that a departure within the current minute still falls in the range.
        DateTime lNow = DateTime.Now.AddMinutes(-1);
        lModule.StartCoroutine(lModule.GetDeparturesInfos(DataManager.GetInstance().GetNode("tram"), pInfos => lInfos = pInfos));
        mPlayer.Execute("wait 1");

        Assert.Equal("Mairie", Assert.Single(lInfos).StopName);
        Assert.Equal(new[] { "OUTWARD", "RETURN" }, lInfos[0].departureByLine.Keys.Select(pLine => pLine.direction));
        foreach (KeyValuePair<InstantSystemModule.DepartureInfos.LineDir, List<DateTime>> lLine in lInfos[0].departureByLine)
        {
            Assert.Equal("1", lLine.Key.LineNumber);
            Assert.Equal(3, lLine.Value.Count);
            Assert.All(lLine.Value, pTime => Assert.InRange(pTime, lNow, lNow.AddDays(1)));
            // The first outward departure at Mairie is at minute 34 (06:30 + 4), and the first
            // return at minute 4 (07:00 + 4).
            Assert.Equal(lLine.Key.direction == "OUTWARD" ? 34 : 4, lLine.Value[0].Minute);
        }
    }

    [Fact]
    public void WithTheServersStoppedTheModulesStartWithTheFilesTheyWroteBefore()
    {
        Start("EmptyApp");
        // Stopping the servers before the restart leaves only the files the modules wrote during
        // the first start.
        StopServers();

        string lScreen = Restart("EmptyApp");

        Assert.Contains("Fail to download lines", lScreen);
        Assert.Contains("GTFS loading : stops.txt", lScreen);
        Assert.Contains("map Point /home/mobilite/bus/L1/L1-S2 at", lScreen);
        Assert.Contains("map Track /home/mobilite/tram/LINE1 at", lScreen);
        Assert.Contains("map Zone /home/mobilite/tram/TAD1 at", lScreen);
        // Mairie outward: 06:34, then 07:34, so the second hour, 7, comes from the saved lines.
        Assert.Equal(7, DataManager.GetInstance().GetNode("LINE1-SP1").ContentNode["times"][1]["hour"].AsInt);
    }

    /// <summary>Line 1 as a loop, back at Gare 12 minutes after it; then, without the servers, the menu file of yesterday, or none at a first start.</summary>
    [Fact]
    public void AnInstantSystemLoopLineHasItsTimesAndWithoutTheServerYesterdaysLinesStay()
    {
        // After Lycée's stop point (minutes 8), in both directions, inserts a copy of Gare's SP0
        // with minutes 12, so the line ends back at Gare; the regex stops just before SP0's
        // closing brace, and the replacement puts it back.
        mEdit = (pFile, pText) => pFile != "network.json" ? pText
            : pText.Replace("\"minutes\":8}", "\"minutes\":8}," + Regex.Match(pText, "\\{\"id\":\"SP0\"[^}]*").Value.Replace("\"minutes\":0", "\"minutes\":12}"));
        Start("EmptyApp");
        // Gare's first hour now holds 06:30 at the start and 06:42 as the loop's last stop.
        Assert.Equal("[30,42]", DataManager.GetInstance().GetNode("LINE1-SP0").ContentNode["times"][0]["minutes"].ToString());

        StopServers();
        // Dated yesterday, the saved menu file is older than today, yet the lines still show from
        // it.
        File.SetLastWriteTime(Path.Combine(MediaManager.GetInstance().MediaFolder, "created_Tram_fr.json"), DateTime.Now.AddDays(-1));
        string lScreen = Restart("EmptyApp");

        Assert.Contains("Fail to download lines", lScreen);
        Assert.Contains("map Track /home/mobilite/tram/LINE1 at", lScreen);

        // A first start without the server: no file of the lines nor of their styles, and no error.
        File.Delete(Path.Combine(MediaManager.GetInstance().MediaFolder, "created_Tram_fr.json"));
        File.Delete(Path.Combine(MediaManager.GetInstance().MediaFolder, "createdStyles_IS_fr.json"));
        Assert.DoesNotContain("Exception", Restart("EmptyApp"));
    }
}
