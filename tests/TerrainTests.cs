/*
 * Writes the terrain site, steps EmptyApp in the player until its world is ready, and checks
 * WorldModule against the written data: which quadtree tiles are active near and far from the
 * camera, projected and raycast heights, finest tile names with their UV, the Lambert-93 to world
 * mapping, shaders chosen from the forest, water and data files, and decimal parsing under several
 * cultures. Both ground and heights use 128 m per world unit.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Terrain_AutoDDS;
using UnityEngine;
using Xunit;

public class TerrainTests
{
    /// <summary>
    /// The 5000-unit world halved eleven times gives 2048 finest tiles per side, each about 2.44
    /// units, which at 128 m per unit is 312.5 m.
    /// </summary>
    private const float cTile = 5000f / 2048f;

    /// <summary>The test site in a fresh scene.</summary>
    private static string NewTerrain()
    {
        string lRoot = TerrainFolder.WriteSite();
        Application.streamingAssetsPath = lRoot;
        return lRoot;
    }

    /// <summary>The world as EmptyApp's start joins it in the player, run until ready, then the camera 6 units above the finest tiles.</summary>
    private static WorldModule StartWorld()
    {
        new PlayerHost().Start("EmptyApp", Application.streamingAssetsPath);
        // Steps frames until the world manager exists and reports ready, at most 100 of them, so a
        // world that never gets ready ends the loop and fails the asserts instead of hanging.
        for (int i = 0; i < 100 && (BaseApplication.GetInstance().WorldMng == null || !BaseApplication.GetInstance().WorldMng.IsReady()); i++)
        {
            PlayerLoop.Step();
        }
        // Half a tile east and south of the origin is the centre of 030000000000; half a second of
        // frames then lets the tiles around the viewer load.
        BaseApplication.GetInstance().CameraMgr.GoTo(new Vector3(cTile / 2f, 6f, -cTile / 2f), false);
        PlayerLoop.Run(0.5f);
        return (WorldModule)BaseApplication.GetInstance().WorldMng;
    }

    [Fact]
    public void WorldGetsReadyShowsTheTilesNearTheViewerAndAnswersWithTheirHeights()
    {
        NewTerrain();
        WorldModule lWorld = StartWorld();

        Assert.True(lWorld.IsReady());
        Assert.Contains("030000000000", lWorld.GetActiveTiles());
        Assert.Contains("030000000002", lWorld.GetActiveTiles());
        Assert.DoesNotContain("03000000000", lWorld.GetActiveTiles());
        Assert.Contains("terrain World/030000000000 at (1.2, 0.0, -1.2)", new PlayerHost().Execute("screen"));
        Assert.All(lWorld.GetTiles().Where(pTile => pTile.activeSelf), pTile => Assert.Equal(8, pTile.layer));
        Assert.Equal(lWorld.GetActiveTiles().OrderBy(pName => pName), lWorld.GetTiles().Where(pTile => pTile.activeSelf).Select(pTile => pTile.name).OrderBy(pName => pName));

        // Sample (row 3, column 3) of the north-west tile, the one at (0.2, 0.5) of the north-east one, nothing in the south-east one.
        Vector3[] lGround = lWorld.VerticalProjectPositionsOnTerrain(new[] { new Vector3(0.1f, 50f, -0.1f), new Vector3(cTile * 1.2f, 0f, -cTile * 0.5f), new Vector3(cTile * 1.5f, 9f, -cTile * 1.5f) });
        Assert.Equal(TerrainFolder.Metres("030000000000", 3, 3) / 128f, lGround[0].y, 4);
        // The north-east child spans x from 1 to 2 tiles and z from 0 to -1 tile, so (1.2, -0.5)
        // tiles is u 0.2, v 0.5 on the 67-sample grid: column 0.2 × 66 = 13.2, nearest sample 13,
        // and row 33, divided by 128 m per unit.
        Assert.Equal(TerrainFolder.Metres("030000000002", 33, 13) / 128f, lGround[1].y, 4);
        // At (1.5, -1.5) tiles the point falls in the south-east child, which has no data, so the
        // ground stays at 0.
        Assert.Equal(0f, lGround[2].y);

        Assert.True(lWorld.RaycastOnTerrain(new Ray(new Vector3(0.5f, 20f, -0.5f), -Vector3.up), out Vector3 lHit, out GameObject lTile));
        Assert.Equal("030000000000", lTile.name);
        Assert.Equal(lWorld.GetTerrainAltitudeUnder(lHit), lHit.y, 1);
        Assert.False(lWorld.RaycastOnTerrain(new Ray(new Vector3(0.5f, 20f, -0.5f), Vector3.up), out lHit));

        BaseApplication.GetInstance().CameraMgr.GoTo(new Vector3(-1000f, 6f, 1000f), false);
        PlayerLoop.Run(0.5f);
        Assert.DoesNotContain("030000000000", lWorld.GetActiveTiles());
        // Far from the data only coarse tiles remain: 0030 holds (-1000, 1000), taking the
        // north-west quarter, then its south-east, then its north-west, and 030 is an ancestor of
        // the data tiles.
        Assert.Contains("0030", lWorld.GetActiveTiles());
        Assert.Contains("030", lWorld.GetActiveTiles());

        // SetMode swaps the material of every tile, active or not.
        lWorld.SetMode((int)WorldMode.Winter);
        Assert.All(lWorld.GetTiles(), pTile => Assert.Same(lWorld.m_WinterMat, pTile.GetComponent<MeshRenderer>().material));
        lWorld.SetMode((int)WorldMode.Summer);
        Assert.All(lWorld.GetTiles(), pTile => Assert.Same(lWorld.m_SummerMat, pTile.GetComponent<MeshRenderer>().material));
    }

    [Fact]
    public void TileNamesGoFromTheCentreQuarterByQuarterWithTheirUV()
    {
        WorldModule lWorld = new GameObject("World").AddComponent<WorldModule>();

        TileNameAndUV lNorthWest = lWorld.GetFinestTileNameAndUVUnder(new Vector3(0.25f * cTile, 0f, -0.75f * cTile));
        Assert.Equal("030000000000", lNorthWest.name);
        // UV runs from the tile's south-west corner: 0.25 tile east of its west edge and 0.25 tile
        // north of its south edge.
        Assert.Equal(0.25f, lNorthWest.uv[0], 4);
        Assert.Equal(0.25f, lNorthWest.uv[1], 4);
        // Near each corner of the world every level picks the same quarter: 0 north-west, 1
        // south-west, 2 north-east, 3 south-east, each after the root's leading 0.
        Assert.Equal("000000000000", lWorld.GetFinestTileNameAndUVUnder(new Vector3(-2499f, 0f, 2499f)).name);
        Assert.Equal("011111111111", lWorld.GetFinestTileNameAndUVUnder(new Vector3(-2499f, 0f, -2499f)).name);
        Assert.Equal("022222222222", lWorld.GetFinestTileNameAndUVUnder(new Vector3(2499f, 0f, 2499f)).name);
        Assert.Equal("033333333333", lWorld.GetFinestTileNameAndUVUnder(new Vector3(2499f, 0f, -2499f)).name);
    }

    [Fact]
    public void BoundariesPlaceTheTopLeftCornerAtMinus2500Plus2500AndLambert93ComesBack()
    {
        string lRoot = NewTerrain();
        WorldModule lWorld = StartWorld();
        TerrainBoundaries lBounds = WorldModule.ReadTerrainBoundariesData(Path.Combine(lRoot, "Terrain", "boundaries.txt")).Value;

        Assert.Equal(new TerrainBoundaries(920000, 920625, 6579375, 6580000, 600000, 6900000).ToString(), lBounds.ToString());
        Assert.Null(WorldModule.ReadTerrainBoundariesData(Path.Combine(lRoot, "none.txt")));
        Assert.Equal(new Vector3(-2500f, 0f, 2500f), lWorld.GPSToWorld(new GPSCoords(600000f, 6900000f)));
        // With the top-left corner (600000, 6900000) at (-2500, 2500) and 128 m per unit: x =
        // (920128 − 600000) / 128 − 2500 = 1, z = 2500 − (6900000 − 6579744) / 128 = −2, y = 64 /
        // 128 = 0.5.
        Assert.Equal(new Vector3(1f, 0.5f, -2f), lWorld.GPSToWorld(new GPSCoords(920128f, 64f, 6579744f)));
        GPSCoords lBack = lWorld.WorldToGPS(new Vector3(1f, 0.5f, -2f));
        Assert.Equal(new[] { 920128f, 64f, 6579744f }, new[] { lBack.longitude, lBack.altitude, lBack.latitude });

        // Once Config.Terrain.TerrainOffset is set, SetLimits(null) takes the top-left corner from
        // it.
        Config.Terrain.TerrainOffset = new Vector2(700000f, 6800000f);
        lWorld.SetLimits(null);
        Assert.Equal(new Vector3(-2500f, 0f, 2500f), lWorld.GPSToWorld(new GPSCoords(700000f, 6800000f)));
    }

    [Fact]
    public void ForestAndWaterFilesWithTheDataImageChooseTheShaders()
    {
        string lRoot = NewTerrain();
        WorldModule lWorld = StartWorld();

        Assert.True(lWorld.HasForest() && lWorld.HasWater());
        Assert.Equal("Unlit/height_67x67_forest_water", lWorld.m_SummerMat.name);
        Assert.Equal("Unlit/height_snowy_67x67_forest_water", lWorld.m_WinterMat.name);

        NewTerrain();
        File.Delete(Path.Combine(Application.streamingAssetsPath, "Terrain", "forest.txt"));
        lWorld = StartWorld();
        Assert.False(lWorld.HasForest());
        Assert.Equal("Unlit/height_67x67_water", lWorld.m_SummerMat.name);

        NewTerrain();
        File.Delete(Path.Combine(Application.streamingAssetsPath, "Terrain", "data.png"));
        lWorld = StartWorld();
        // Without data.png neither forest nor water is used, even though both files are still
        // there.
        Assert.False(lWorld.HasForest() || lWorld.HasWater());
        Assert.Equal("Unlit/height_snowy_67x67", lWorld.m_WinterMat.name);
    }

    [Fact]
    public void ForestAndWaterDecimalsAreReadWithAPointWhateverTheCulture()
    {
        string lRoot = NewTerrain();
        File.WriteAllText(Path.Combine(lRoot, "Terrain", "forest.txt"), "forest_scale_x=1.5\ntesselation=2.25\n");
        File.WriteAllText(Path.Combine(lRoot, "Terrain", "water.txt"), "scale_x=0.5\n_WaveLenght=1.5\n");
        WorldModule lWorld = StartWorld();
        CultureInfo lCulture = CultureInfo.CurrentCulture;
        try
        {
            // Covers the invariant culture, one with a decimal point and one with a comma; the
            // private readers run again under each culture, so a culture-bound parse would read
            // other numbers under fr-FR.
            foreach (string lName in new[] { "", "en-US", "fr-FR" })
            {
                CultureInfo.CurrentCulture = new CultureInfo(lName);
                ForestConfig lForest = (ForestConfig)typeof(WorldModule).GetMethod("ReadForestConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lWorld, null);
                WaterConfig lWater = (WaterConfig)typeof(WorldModule).GetMethod("ReadWaterConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lWorld, null);
                Assert.Equal(new[] { 1.5f, 2.25f, 0.5f, 1.5f }, new[] { lForest.m_ScaleOffset.x, lForest.m_Tess, lWater.m_ScaleOffset.x, lWater.m_WaveLenght });
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = lCulture;
        }
    }
}
