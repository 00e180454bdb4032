/*
 * Tests the map pieces one at a time after PlayerLoop.Reset. Node builds a DataNode from inline
 * JSON and attaches the MapObject that CreateMapObject makes from its world geometry. The tests
 * then check the derived values of points, tracks and zones, how Displayer3D switches objects on
 * and off, which zones ZoneModule finds under a point, Mathfx's nearest point on a polyline, and
 * CameraManager's projection and travel. The last test starts EmptyApp on the test site through
 * PlayerHost and taps the screen to open content.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using Terrain_AutoDDS;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// With a null geometry no behaviour node is written, which is why the "n" node gets a null
    /// MapObject; pExtra is appended raw, so it must start with a comma.
    /// </summary>
    private static DataNode Node(string pId, string pUrl, string pGeometry, string pExtra = "")
    {
        string lWorld = pGeometry == null ? "" : ",\"behaviour\":{\"world\":{\"geometry\":" + pGeometry + "}}";
        DataNode lNode = new DataNode(pId, pUrl, JSON.Parse("{\"id\":\"" + pId + "\"" + lWorld + pExtra + "}"), pId, "1");
        lNode.MapObject = MapObject.CreateMapObject(lNode.Behaviour.WorldNode, lNode, null);
        return lNode;
    }

    /// <summary>
    /// Only four corners are written and the ring is left open; the zone asserts show the parsed
    /// ring holding five points with the last equal to the first.
    /// </summary>
    private static string Square(float pMin, float pMax)
    {
        return "[[" + pMin + "," + pMin + "],[" + pMax + "," + pMin + "],[" + pMax + "," + pMax + "],[" + pMin + "," + pMax + "]]";
    }

    [Fact]
    public void GeometriesBecomePointsTracksAndZones()
    {
        PlayerLoop.Reset();
        Point lPoint = (Point)Node("p", "/p", "{\"type\":\"Point\",\"coordinates\":[700000,6600000,450]}").MapObject;
        // The two lines are 5000 m and 1000 m apart across and climb 150 m and fall 100 m.
        // Distance sums the 3D lengths in km, and the 250 to 300 jump between the lines counts
        // neither in Distance nor in CumulatedHeight_Positive, which stays 150.
        Track lTrack = (Track)Node("t", "/t", "{\"type\":\"MultiLineString\",\"coordinates\":[[[0,0,100],[3000,4000,250]],[[10000,0,300],[10000,1000,200]]]}").MapObject;
        Zone lZone = (Zone)Node("z", "/z", "{\"type\":\"MultiPolygon\",\"coordinates\":[[" + Square(0, 10) + "," + Square(4, 6) + "],[" + Square(20, 30) + "]]}").MapObject;

        // GPSCoords takes the altitude as its second argument, so 450 is the altitude and the
        // comparison covers only x and y.
        Assert.Equal(new GPSCoords(700000f, 450f, 6600000f).ToVector2(), lPoint.GPSCoord.ToVector2());
        Assert.Equal(450f, lPoint.GPSCoord.altitude);
        Assert.Equal("p", lPoint.Data.Id);
        Assert.False(lPoint.gameObject.activeSelf);
        Assert.Same(lPoint, lPoint.GetComponent<PritetroSelectable>().mapObj);

        Assert.Equal(4, lTrack.Points.Count);
        Assert.Equal((Mathf.Sqrt(5000f * 5000f + 150f * 150f) + Mathf.Sqrt(1000f * 1000f + 100f * 100f)) / 1000f, lTrack.Distance, 4);
        Assert.Equal(300f, lTrack.maxAltitude);
        Assert.Equal(100f, lTrack.minAltitude);
        Assert.Equal(150f, lTrack.CumulatedHeight_Positive);

        // Two polygons: the first has an outer ring and one hole, the second only its outer ring.
        Assert.Equal(2, lZone.PointsList.Count);
        Assert.Equal(2, lZone.PointsList[0].Count);
        Assert.Equal(5, lZone.PointsList[0][1].Count);
        Assert.True(lZone.PointsList[0][1][0] == lZone.PointsList[0][1][4]);

        Assert.Null(Node("n", "/n", null).MapObject);
        // A geometry type outside Point, MultiLineString, MultiPolygon and the like ends in an
        // ArgumentException, not a null object.
        Assert.Throws<System.ArgumentException>(() => MapObject.CreateMapObject(JSON.Parse("{\"geometry\":{\"type\":\"Circle\"}}"), null, null));
    }

    [Fact]
    public void DisplayerShowsRecursivelyRespectsIgnoreListsAndGroups()
    {
        PlayerLoop.Reset();
        string lPoint = "{\"type\":\"Point\",\"coordinates\":[1,2]}";
        DataNode lRoot = Node("root", "/root", lPoint, ",\"ignoremenu3D\":[\"ignored\"]");
        DataNode lChild = Node("child", "/root/child", lPoint);
        DataNode lIgnored = Node("ignored", "/root/ignored", lPoint);
        DataNode lGrandChild = Node("grand", "/root/child/grand", lPoint);
        DataNode lOther = Node("other", "/other", lPoint);
        lRoot.AddChild(lChild);
        lRoot.AddChild(lIgnored);
        lChild.AddChild(lGrandChild);
        Displayer3D lDisplayer = new GameObject("Displayer3D").AddComponent<Displayer3D>();
        System.Func<DataNode, bool> lShown = pNode => pNode.MapObject.gameObject.activeSelf;

        // The flags are read here as recursive and whether to override the ignore list: "ignored"
        // stays hidden, and "other", outside the tree, is not touched.
        lDisplayer.ShowData(lRoot, true, false);
        Assert.True(lShown(lRoot) && lShown(lChild) && lShown(lGrandChild));
        Assert.False(lShown(lIgnored) || lShown(lOther));
        lDisplayer.ShowData(lRoot, true, true);
        Assert.True(lShown(lIgnored));
        // Not recursive: only the root goes, and its children keep their state.
        lDisplayer.HideData(lRoot, false);
        Assert.False(lShown(lRoot));
        Assert.True(lShown(lChild));
        lDisplayer.HideData(lRoot, true);
        Assert.False(lShown(lChild) || lShown(lIgnored) || lShown(lGrandChild));

        lDisplayer.AddGroup("mobility", new List<DataNode> { lChild });
        lDisplayer.ShowAll();
        Assert.True(lShown(lOther) && lShown(lRoot));
        Assert.False(lShown(lChild));
        lDisplayer.ShowData(new List<DataNode> { lChild }, "mobility");
        lDisplayer.HideAll();
        lDisplayer.HideData(lChild, false);
        Assert.True(lShown(lChild));
        Assert.False(lShown(lOther) || lShown(lRoot));

        lDisplayer.ShowData(new List<DataNode> { lRoot, lOther, lGrandChild }, null);
        // Naming the group lets HideAllExcept hide its members as well as the others.
        lDisplayer.HideAllExcept(new List<DataNode> { lOther }, "mobility");
        Assert.True(lShown(lOther));
        Assert.False(lShown(lRoot) || lShown(lChild) || lShown(lGrandChild));

        lDisplayer.ShowData(lChild, false, false, "mobility");
        // Once out of the group, the plain HideData call can hide the child.
        lDisplayer.RemoveGroup("mobility", new List<DataNode> { lChild });
        lDisplayer.HideData(new List<DataNode> { lChild });
        Assert.False(lShown(lChild));
    }

    [Fact]
    public void ZoneModuleFindsTheContainingSelectableZonesNearestBorderFirst()
    {
        PlayerLoop.Reset();
        // The big square has a hole from 60 to 80, and the small square lies inside it.
        DataNode lBig = Node("big", "/big", "{\"type\":\"Polygon\",\"coordinates\":[" + Square(0, 100) + "," + Square(60, 80) + "]}");
        DataNode lSmall = Node("small", "/small", "{\"type\":\"Polygon\",\"coordinates\":[" + Square(10, 30) + "]}");
        DataNode lPoint = Node("poi", "/poi", "{\"type\":\"Point\",\"coordinates\":[12,12]}");
        DataNode lClosed = Node("closed", "/closed", "{\"type\":\"Polygon\",\"coordinates\":[" + Square(40, 60) + "]}", ",\"modules\":{\"selectable\":false}");
        ZoneModule lModule = new GameObject("ZoneModule").AddComponent<ZoneModule>();
        System.Collections.IEnumerator lRoutine = lModule.Setup(Style.GetStyle("default"), new List<DataNode> { lBig, lSmall, lPoint, lClosed });
        // Setup is a coroutine; draining it with MoveNext runs it to the end without a player
        // loop.
        while (lRoutine.MoveNext())
        {
        }

        // The height 500 is ignored. At (12, 12) the small zone's border is 2 away and the big
        // one's 12, so small comes first; the point and the non-selectable zone are never
        // returned.
        Assert.Equal(new[] { lSmall, lBig }, lModule.GetHorizontallyNearestZoneFromWorldPoint(new Vector3(12f, 500f, 12f)));
        // (50, 50) lies inside the closed zone too, but only the selectable big zone is returned.
        Assert.Equal(new[] { lBig }, lModule.GetHorizontallyNearestZoneFromWorldPoint(new Vector3(50f, 0f, 50f)));
        // (70, 70) falls in the big zone's hole, so no zone contains it.
        Assert.Empty(lModule.GetHorizontallyNearestZoneFromWorldPoint(new Vector3(70f, 0f, 70f)));
        Assert.Empty(lModule.GetHorizontallyNearestZoneFromWorldPoint(new Vector3(-1f, 0f, 50f)));
    }

    [Fact]
    public void NearestPointOnAPolyline()
    {
        List<Vector3> lLine = new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f) };

        // (4, 3, 0) drops onto the first segment at (4, 0, 0), 3 away.
        Vector3 lNearest = Mathfx.GetNearestPoint(new Vector3(4f, 3f, 0f), lLine, out float lDistance);
        Assert.True(lNearest == new Vector3(4f, 0f, 0f));
        Assert.Equal(3f, lDistance, 4);

        // Beyond the end of the line, the nearest point is the last vertex: sqrt(4² + 3²) = 5.
        Assert.True(Mathfx.GetNearestPoint(new Vector3(14f, 0f, 13f), lLine, out lDistance) == new Vector3(10f, 0f, 10f));
        Assert.Equal(5f, lDistance, 4);
        // On an empty list only the distance is checked, which comes back as positive infinity.
        Mathfx.GetNearestPoint(Vector3.zero, new List<Vector3>(), out lDistance);
        Assert.True(float.IsPositiveInfinity(lDistance));
    }

    [Fact]
    public void CameraProjectsCentresAndTravels()
    {
        PlayerLoop.Reset();
        CameraManager lCamera = new GameObject("Camera").AddComponent<CameraManager>();
        lCamera.transform.position = new Vector3(5f, 40f, -20f);
        lCamera.SetRectView(new Rect(0.25f, 0f, 0.75f, 1f), new Rect(0.5f, 0f, 0.5f, 1f));
        Vector3 lTarget = new Vector3(12f, 3f, 30f);

        Vector3 lScreen = lCamera.WorldToScreenPoint(lTarget);
        Ray lRay = lCamera.ScreenPointToRay(lScreen);
        // The target is projected onto the ray, so a distance under 1e-3 shows ScreenPointToRay
        // inverting WorldToScreenPoint.
        Vector3 lOnRay = lRay.origin + lRay.direction * Vector3.Dot(lTarget - lRay.origin, lRay.direction);
        Assert.True(Vector3.Distance(lOnRay, lTarget) < 1e-3f);
        Assert.InRange(lScreen.x, Screen.width * 0.5f, Screen.width);

        // The result sits at the height asked for, 80.
        Vector3 lPosition = lCamera.CenteringCoordsOn(lTarget, 80f);
        Assert.Equal(80f, lPosition.y, 3);
        lCamera.GoTo(lPosition, true);
        PlayerLoop.Step();
        Assert.Equal(CamMode.GoTo, lCamera.Mode);
        // After one Step the camera is travelling; two seconds of loop time are enough for it to
        // be back in Basic.
        PlayerLoop.Run(2f);
        Assert.Equal(CamMode.Basic, lCamera.Mode);
        Vector3 lCentred = lCamera.WorldToScreenPoint(lTarget);
        // 0.625 is the centre of the first rect, 0.25 + 0.75 / 2, so centring uses that rect
        // rather than the full screen.
        Assert.Equal(Screen.width * 0.625f, lCentred.x, 1);
        Assert.Equal(Screen.height * 0.5f, lCentred.y, 1);
    }

    [Fact]
    public void ContentLiesOnTheTerrainAndATapOnAPointOrInAZoneOpensItsNode()
    {
        PlayerHost lPlayer = new PlayerHost();
        lPlayer.Start("EmptyApp", TerrainFolder.WriteSite());
        lPlayer.Execute("wait 10");
        BaseApplication lApp = BaseApplication.GetInstance();
        Point lPoint = (Point)DataManager.GetInstance().GetNode("poi").MapObject;
        Track lTrack = (Track)DataManager.GetInstance().GetNode("sentier").MapObject;

        Vector3 lGround = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(new GPSCoords(920100f, 0f, 6579900f)));
        Vector3 lEnd = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(new GPSCoords(920550f, 0f, 6579450f)));
        Assert.True(lGround.y > 0f);
        Assert.True(lPoint.WorldCoordinates == lGround);
        Assert.True(lTrack.Points[lTrack.Points.Count - 1] == lEnd);
        // On this site the altitude is the world y times 128, within two decimals.
        Assert.Equal(lTrack.Points.ConvertAll(pPoint => pPoint.y).Max() * 128f, lTrack.maxAltitude, 2);

        Vector3 lOnScreen = lApp.CameraMgr.WorldToScreenPoint(lGround);
        // A tap 20 px beside the point still opens it and one 60 px away does not, so the hit
        // tolerance lies between the two.
        Assert.Contains("Navigate to : /home/poi", lPlayer.Execute("tap " + (int)(lOnScreen.x + 20f) + " " + (int)lOnScreen.y));
        Assert.DoesNotContain("Navigate to : /home/poi", lPlayer.Execute("tap " + (int)(lOnScreen.x + 60f) + " " + (int)lOnScreen.y));
        // La tuile sous le toucher est trouvée aussi par le rayon inverse, parti de 10000 unités.
        Vector3 lInZone = lApp.CameraMgr.WorldToScreenPoint(lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(new GPSCoords(920500f, 0f, 6579850f))));
        Assert.Contains("Navigate to : /home/zone", lPlayer.Execute("tap " + (int)lInZone.x + " " + (int)lInZone.y));
    }
}
