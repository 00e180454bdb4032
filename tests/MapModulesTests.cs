using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The map modules in the player, with files of their own in the Media folder (as MediaManager would have downloaded
/// them): LandmarkModule (labels of département 38 around the kiosk) through DepartementalApp, whose navigation moves the
/// camera close to an office, over the kiosk at home and far out over the whole département; MinimapModule and
/// CamRotatorModule through EmptyApp.
/// </summary>
public class MapModulesTests
{
    private const string cMinimap = "Empty/Minimap(Clone)/Mask/MiniMapBackground/";

    private readonly PlayerHost mPlayer = new PlayerHost();

    /// <summary>The site with these modules and module settings, a copy of its noData.png as each of the media named.</summary>
    private string Start(string pApp, string pRoot, string pModules, string pSettings, params string[] pImages)
    {
        // A null root means a fresh site is written.
        string lRoot = pRoot ?? TerrainFolder.WriteSite();
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        lConfig["modules"]["activation"] = JSON.Parse(pModules);
        foreach (var lSetting in JSON.Parse(pSettings))
        {
            // Each top-level key replaces that whole module section of the config.
            lConfig["modules"][lSetting.Key] = lSetting.Value;
        }
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        foreach (string lImage in pImages)
        {
            // Overwrite, since the Media folder can still hold a file with this name.
            File.Copy(Path.Combine(lRoot, "noData.png"), Path.Combine(MediaManager.GetInstance().MediaFolder, lImage), true);
        }
        string lOutput = mPlayer.Start(pApp, lRoot) + mPlayer.Execute("wait 10");
        Assert.Contains("Application prête", lOutput);
        return lOutput;
    }

    /// <summary>
    /// Bourg at the kiosk, Hameau 40 m east of it and less important (each the other's neighbour), Chalet 40 m west with no
    /// neighbour, Loin 8 km north-east, Grenoble 30 km north-east and always visible; the département a 80 km square.
    /// </summary>
    private void StartDepartemental()
    {
        string lLabels = "[{'id':'bourg','name':'Bourg','importance':4,'coords':[920312,6579687],'neighbours':{'hameau':40}},"
            + "{'id':'hameau','name':'Hameau','importance':1,'coords':[920352,6579687],'neighbours':{'bourg':40}},"
            + "{'id':'chalet','name':'Chalet','importance':1,'coords':[920272,6579687]},"
            + "{'id':'loin','name':'Loin','importance':2,'coords':[928312,6587687]},"
            + "{'id':'grenoble','name':'Grenoble','importance':9,'alwaysVisible':1,'coords':[950312,6609687]}]";
        string lRoot = TerrainFolder.WriteSite("departemental");
        // Single quotes keep the literal readable and become JSON double quotes here.
        File.WriteAllText(Path.Combine(MediaManager.GetInstance().MediaFolder, "38_landmarks_infos.json"), lLabels.Replace('\'', '"'));
        string lContent = Path.Combine(lRoot, "json-fr", "20260101_data_0.json");
        // Gives the Isère node an 80 km square geometry. The ring repeats its first point to
        // close.
        File.WriteAllText(lContent, File.ReadAllText(lContent).Replace("\"name\":\"Isère\",\"behaviour\":{", "\"name\":\"Isère\",\"behaviour\":{\"world\":{\"geometry\":"
            + "{\"type\":\"Polygon\",\"coordinates\":[[[880000,6540000],[960000,6540000],[960000,6620000],[880000,6620000],[880000,6540000]]]}},"));
        Start("DepartementalApp", lRoot, "{\"YouAreHerePOI\":true,\"AvailablityModule\":true,\"LandmarkModule\":true}",
            "{\"landmarks\":{\"dpts\":[\"38\"]}}", "38_landmarks_texture.png");
    }

    private string Navigate(string pClick)
    {
        // Three seconds for the camera move to finish.
        return mPlayer.Execute("click " + pClick) + mPlayer.Execute("wait 3") + mPlayer.Execute("screen");
    }

    [Fact]
    public void LabelsNearTheViewCentreAreFewerWhenZoomedOutTheLessImportantNeighbourHidden()
    {
        StartDepartemental();
        string lOffice = Navigate("Office de Grenoble");
        Assert.Contains("label Bourg at (2.4, 3.4, -2.4) alpha 1.0", lOffice);
        Assert.Contains("label Hameau at ", lOffice);
        Assert.Contains("label Chalet at ", lOffice);
        Assert.Contains("label Grenoble at ", lOffice);
        Assert.DoesNotContain("label Loin", lOffice);

        // Over the kiosk from higher up: Hameau, as near as Chalet, gives way to Bourg.
        string lHome = Navigate("Departemental/DepartementalMenu/NavigationButtons/HomeButton");
        Assert.Contains("label Bourg at ", lHome);
        Assert.Contains("label Chalet at ", lHome);
        Assert.Contains("label Grenoble at ", lHome);
        Assert.DoesNotContain("label Hameau", lHome);
        Assert.DoesNotContain("label Loin", lHome);

        // Far out over the whole département, only the always visible labels stay.
        string lFar = Navigate("Departemental/DepartementalMenu/MainMenu/HomeDepartement");
        Assert.Contains("label Grenoble at ", lFar);
        // Splitting on "label " leaves exactly one part with an alpha, so only one label is drawn.
        Assert.Single(lFar.Split("label "), pPart => pPart.Contains(" alpha "));
    }

    [Fact]
    public void TheMinimapShowsTheKioskAndTheViewCentreThatFollowsTheMap()
    {
        // The image covers 3 km x 3 km from (919000, 6578000), 200 x 200 px, its top right corner 40 px left of the screen's and 30 px below.
        Start("EmptyApp", null, "{\"MinimapModule\":true}",
            "{\"minimap\":{\"image\":\"carte.png\",\"position\":\"(-40,-30)\",\"boundaries\":[919000,922000,6578000,6581000]}}", "carte.png");
        Assert.Contains(cMinimap.TrimEnd('/') + " image", mPlayer.Execute("screen"));
        // The kiosk (920312, 6579687); the view centre 2.1 km north of the minimap's bottom.
        Assert.Equal(cMinimap + "YouAreHere at (1767.5, 962.5, 0.0) rotation (0.0, 0.0, 0.0)\n", mPlayer.Execute("where " + cMinimap + "YouAreHere"));
        Assert.Equal(cMinimap + "GPSPos at (1767.5, 991.1, 0.0) rotation (0.0, 0.0, 0.0)\n", mPlayer.Execute("where " + cMinimap + "GPSPos"));

        // The map dragged down: the view goes 164 m north.
        mPlayer.Execute("drag 960 540 960 300");
        // 10.9 px up at 15 m per px is about 164 m.
        Assert.Equal(cMinimap + "GPSPos at (1767.5, 1002.0, 0.0) rotation (0.0, 0.0, 0.0)\n", mPlayer.Execute("where " + cMinimap + "GPSPos"));
    }

    [Fact]
    public void WithoutAnImageThereIsNoMinimapAndNoError()
    {
        string lOutput = Start("EmptyApp", null, "{\"MinimapModule\":true}", "{}") + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
        // The loading log line names the module, so it is removed before the check.
        Assert.DoesNotContain("Minimap", lOutput.Replace("Chargement du module MinimapModule", ""));
        Assert.DoesNotContain("Error", lOutput);
    }

    [Fact]
    public void DraggingTheRotatorStripTurnsTheCameraAroundTheViewCentre()
    {
        string lRoot = TerrainFolder.WriteSite();
        Directory.CreateDirectory(Path.Combine(lRoot, Style.cStylesFolder));
        File.WriteAllText(Path.Combine(lRoot, Style.cStylesFolder, "20260101_styles_0.json"), "[{\"ref\":\"CamRotatorModule\",\"CamRotatorModule_BackgroundImage\":\"fond.png\","
            + "\"CamRotatorModule_FrontImage\":\"panorama.png\",\"CamRotatorModule_CenterImage\":\"fond.png\",\"CamRotatorModule_Position\":\"(0,20)\",\"CamRotatorModule_Size\":\"(800,0)\"}]");
        Start("EmptyApp", lRoot, "{\"CamRotatorModule\":true,\"MinimapModule\":true,\"SimulationModule\":true}",
            "{\"minimap\":{\"image\":\"carte.png\",\"boundaries\":[919000,922000,6578000,6581000]}}", "carte.png", "fond.png", "panorama.png");
        Transform lCamera = BaseApplication.GetInstance().CameraMgr.transform;
        Vector3 lCentre = BaseApplication.GetInstance().CameraMgr.CamCenterOnMap();

        // 200 px of the 800 px strip, which shows the camera's 91.5° across: the camera turns 22.9° anticlockwise.
        mPlayer.Execute("drag 960 60 1160 60");
        Assert.Equal(337.1f, lCamera.eulerAngles.y, 1);
        // The turn keeps the view centre in place to within a millimetre.
        Assert.True(Vector3.Distance(lCentre, BaseApplication.GetInstance().CameraMgr.CamCenterOnMap()) < 1e-3f);
        // The strip's offset is the heading in turns less half the field of view: 337.1/360 −
        // 45.75/360 ≈ 0.809.
        Assert.Equal(-91.5f / 720f + 337.1f / 360f, Object.FindObjectOfType<ImageRotatorZone>().GetComponent<UnityEngine.UI.RawImage>().uvRect.x, 3);
        Assert.EndsWith("rotation (0.0, 0.0, 22.9)\n", mPlayer.Execute("where Empty/Minimap(Clone)/Mask/MiniMapBackground/GPSPos"));

        // Hidden while the simulation's profile shows, and while the camera flies.
        BaseApplication.GetModule(out SimulationModule lSimulation);
        lSimulation.SetTrack(DataManager.GetInstance().GetNode("sentier", "fr"));
        Assert.DoesNotContain("RotatorBg", mPlayer.Execute("wait 0.1") + mPlayer.Execute("screen"));
        lSimulation.UnsetTrack(DataManager.GetInstance().GetNode("sentier", "fr"));
        Assert.Contains("Empty/RotatorBg", mPlayer.Execute("wait 0.1") + mPlayer.Execute("screen"));
        // true makes the camera fly there instead of jumping, which hides the strip.
        BaseApplication.GetInstance().CameraMgr.GoTo(lCamera.position + Vector3.up, true);
        Assert.DoesNotContain("RotatorBg", mPlayer.Execute("wait 0.1") + mPlayer.Execute("screen"));
    }
}
