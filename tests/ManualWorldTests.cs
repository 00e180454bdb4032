/*
 * Each test goes through Start, which writes a site, puts a text bundle and the World stub
 * assembly into its Terrain folder, points the terrain settings at them and runs EmptyApp for five
 * seconds. The first test reads a screen dump for where the ground and content landed. The second
 * calls SetMode on the running world manager and compares two dumps. The third passes a bundle
 * name with no file behind it, so loading has to stop on its error.
 */
using System;
using System.IO;
using SimpleJSON;
using Xunit;

/// <summary>
/// The start on ManualWorld (see the README): a site whose terrain settings choose it, a bundle of two boxes (the ground,
/// 256 m high, and a 512 m hill under the zone) and the World stand-in assembly, built beside the tests (stubs/World).
/// </summary>
public class ManualWorldTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so each test has its own PlayerHost.
    /// </summary>
    private readonly PlayerHost mPlayer = new PlayerHost();

    private string Start(string pBundle)
    {
        string lRoot = TerrainFolder.WriteSite();
        string lTerrain = Path.Combine(lRoot, "Terrain");
        File.WriteAllText(Path.Combine(lTerrain, "terrain.bundle"), "Terrain\n  Ground: MeshRenderer BoxCollider(center=312 128 -312, size=625 256 625)\n"
            + "  Hill: MeshRenderer BoxCollider(center=500 256 -150, size=300 512 300)\n");
        // AppContext.BaseDirectory ends in <configuration>/net10.0/, so dropping the trailing
        // separator and one directory leaves the configuration folder, whose name picks the
        // matching build of the stub.
        string lConfiguration = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/World/bin", lConfiguration, "net10.0/World.dll"), Path.Combine(lTerrain, "World.dll"));
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        // The whole terrain node is replaced, and pBundle goes straight into mntDataPath.
        lConfig["terrain"] = JSON.Parse("{\"folder\":\"Terrain\",\"manualWorld\":true,\"mntDataPath\":\"" + pBundle + "\",\"rgbDataPath\":\"World.dll\",\"TerrainOffset\":[-920000,-6580000]}");
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        // The start and wait outputs are joined, so a test can look for messages from either.
        return mPlayer.Start("EmptyApp", lRoot) + mPlayer.Execute("wait 5");
    }

    [Fact]
    public void EmptyAppStartsOnManualWorldWithThePointsAtTheBundleHeights()
    {
        string lStart = Start("terrain.bundle");
        string lScreen = mPlayer.Execute("screen");

        Assert.Contains("Application prête", lStart);
        Assert.IsType<ManualWorld>(BaseApplication.GetInstance().WorldMng);
        Assert.Contains("terrain Terrain(Clone)/Ground at (0.0, 0.0, 0.0) material World/Summer", lScreen);
        // The heights are the box tops divided by 128: the ground's 256 m gives y 2.0 here, and
        // the hill's 512 m gives the zone's 4.0.
        Assert.Contains("map Point /home/poi at (0.8, 2.0, -0.8)", lScreen);
        Assert.Contains("map Zone /home/zone at (3.9, 4.0, -1.2)", lScreen);
    }

    [Fact]
    public void SetModeSwitchesSummerAndWinterThroughTheWorldComponent()
    {
        Start("terrain.bundle");
        IWorldManager lWorld = BaseApplication.GetInstance().WorldMng;

        lWorld.SetMode((int)WorldMode.Winter);
        string lWinter = mPlayer.Execute("screen");
        lWorld.SetMode((int)WorldMode.Summer);
        string lSummer = mPlayer.Execute("screen");

        Assert.Contains("terrain Terrain(Clone)/Hill at (0.0, 0.0, 0.0) material World/Winter", lWinter);
        Assert.DoesNotContain("World/Summer", lWinter);
        Assert.Contains("terrain Terrain(Clone)/Hill at (0.0, 0.0, 0.0) material World/Summer", lSummer);
        Assert.DoesNotContain("World/Winter", lSummer);
    }

    [Fact]
    public void AMissingBundleLeavesManualWorldsErrorOnTheLoadingScreenAndNothingThrows()
    {
        string lStart = Start("absent.bundle");

        // The error only shows through LoadingManager.Info and the missing ready message, not
        // through Start's output.
        Assert.Equal("Une erreur est survenue, le terrain n'a pas été trouvé !", LoadingManager.Info);
        Assert.DoesNotContain("Exception", lStart);
        Assert.DoesNotContain("Application prête", lStart);
    }
}
