/*
 * Starts the kiosk against a local file server and checks what it downloads at start-up: dated
 * content files per language, a style file, media with thumbnails and landmark files. It also
 * checks what the kiosk keeps when the server is down, when the machine is a demo, or when one
 * file is missing. Serve writes the served folder and starts the server; Site writes the kiosk
 * folder, with an older French content file and style file, and points its config at that server;
 * Start runs the player until it reports ready. Tests that need the server call Serve before
 * Start.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SimpleJSON;
using StbImageWriteSharp;
using Xunit;

/// <summary>
/// Start-up downloads (DataDownloader, MediaManager) from the stand-in server stubs/Servers/FileServer, run as a
/// process on a port chosen once; the fixed landmark host reaches it through http_proxy, set before any request.
/// </summary>
public class DownloadTests : IDisposable
{
    /// <summary>
    /// Shared by all tests: set once when the module loads, and read by Serve and Site to build
    /// every URL.
    /// </summary>
    private static int mPort;
    private static string mHost;
    /// <summary>
    /// One folder per test instance, deleted by Dispose.
    /// </summary>
    private readonly string mServed = Path.Combine(Path.GetTempPath(), "kiosk-served-" + Guid.NewGuid().ToString("N"));
    private StandInServer mServer;

    [ModuleInitializer]
    internal static void UseTheStandInAsProxy()
    {
        mPort = StandInServer.FreePort();
        mHost = "http://127.0.0.1:" + mPort;
        Environment.SetEnvironmentVariable("http_proxy", mHost);
        // Requests to the loopback server itself go direct, not through the proxy.
        Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
    }

    /// <summary>The server's folder: content in two languages, styles, images, a video, a PDF and landmark files.</summary>
    private void Serve()
    {
        // The French content links an image, a media entry, a video and a PDF on the server, so
        // MediaManager fetches each of them.
        Write("json/fr.json", "{\"menu\":[{\"id\":\"home\",\"name\":\"Accueil à jour\",\"menu\":[{\"id\":\"visite\",\"name\":\"Visite\",\"content\":{"
            + "\"images\":[\"" + mHost + "/media/photo.png\"],\"medias\":[{\"url\":\"" + mHost + "/media/plan.jpg\"}],"
            + "\"video\":\"" + mHost + "/media/visite.mp4\",\"pdf\":\"" + mHost + "/media/guide.pdf\"}}]}]}");
        Write("json/en.json", "{\"menu\":[{\"id\":\"home\",\"name\":\"Home\"}]}");
        Write("styles/styles.json", "[{\"ref\":\"default\",\"WorldModule_water_sea_color\":\"(255,128,0)\",\"CompassModule_BackgroundImage\":\"" + mHost + "/media/logo.png\"}]");
        // 2100 wide, so the stored texture comes out 2048 wide and its thumbnail is 210 by 6, a
        // tenth of the original.
        WriteImage(Path.Combine(mServed, "media/photo.png"), 2100, 60);
        WriteImage(Path.Combine(mServed, "media/plan.jpg"), 40, 30);
        WriteImage(Path.Combine(mServed, "media/logo.png"), 16, 8);
        WriteImage(Path.Combine(mServed, "App/Projets/fullLandmark_v2/38_landmarks_texture.png"), 32, 32);
        Write("App/Projets/fullLandmark_v2/38_landmarks_infos.json", "[]");
        Write("media/visite.mp4", "mp4");
        Write("media/guide.pdf", "%PDF-1.4");
        // Started only once every file is in place; the port is passed both as a number and as a
        // text argument.
        mServer = new StandInServer("FileServer", mPort, mServed, mPort.ToString());
    }

    public void Dispose()
    {
        // The server is null in tests that never call Serve.
        mServer?.Dispose();
        if (Directory.Exists(mServed))
        {
            Directory.Delete(mServed, true);
        }
    }

    private void Write(string pPath, string pText)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(mServed, pPath)));
        File.WriteAllText(Path.Combine(mServed, pPath), pText);
    }

    private static void WriteImage(string pPath, int pWidth, int pHeight)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(pPath));
        using (FileStream lStream = File.Create(pPath))
        {
            // Three bytes per RGB pixel, all set to the same grey level.
            byte[] lPixels = new byte[pWidth * pHeight * 3];
            Array.Fill(lPixels, (byte)90);
            if (pPath.EndsWith(".jpg"))
            {
                // JPEG at quality 90 for .jpg paths, PNG for any other.
                new ImageWriter().WriteJpg(lPixels, pWidth, pHeight, ColorComponents.RedGreenBlue, lStream, 90);
            }
            else
            {
                new ImageWriter().WritePng(lPixels, pWidth, pHeight, ColorComponents.RedGreenBlue, lStream);
            }
        }
    }

    /// <summary>
    /// A site (shipped settings, terrain, an older French content file, an older style file) whose settings take content
    /// in French and English and styles from the server, and landmarks of département 38; the Media folder emptied.
    /// </summary>
    private static string Site(bool pDemo = false)
    {
        string lRoot = TerrainFolder.WriteSite();
        Directory.CreateDirectory(Path.Combine(lRoot, Style.cStylesFolder));
        // An older dated style with blue water, so a loaded download shows up as orange instead.
        File.WriteAllText(Path.Combine(lRoot, Style.cStylesFolder, "20260101_styles_0.json"), "[{\"ref\":\"default\",\"WorldModule_water_sea_color\":\"(0,0,255)\"}]");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        // Content and styles come from the server, so their URLs carry the port chosen at load.
        lConfig["flux"] = JSON.Parse("{\"languages\":[\"fr\",\"en\"],\"data\":{\"fr\":[\"" + mHost + "/json/fr.json\"],\"en\":[\"" + mHost + "/json/en.json\"]}}");
        lConfig["styles"] = JSON.Parse("[\"" + mHost + "/styles/styles.json\"]");
        lConfig["modules"]["landmarks"] = JSON.Parse("{\"dpts\":[\"38\"]}");
        lConfig["demo"] = JSON.Parse(pDemo ? "true" : "false");
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        // The Media folder belongs to the MediaManager singleton and its files persist between
        // tests, so it is emptied here.
        foreach (string lFile in Directory.GetFiles(MediaManager.GetInstance().MediaFolder))
        {
            File.Delete(lFile);
        }
        return lRoot;
    }

    private static string Start(string pRoot)
    {
        PlayerHost lPlayer = new PlayerHost();
        // Five seconds of play let the downloads end; the ready message is required.
        string lOutput = lPlayer.Start("EmptyApp", pRoot) + lPlayer.Execute("wait 5");
        Assert.Contains("Application prête", lOutput);
        return lOutput;
    }

    [Fact]
    public void ContentInTwoLanguagesAndStylesAreDownloadedAndLoaded()
    {
        Serve();
        string lRoot = Site();

        Start(lRoot);

        // A download is stored under today's date and replaces the older file, so the French poi
        // node is gone.
        string lToday = DateTime.Now.ToString("yyyyMMdd");
        Assert.Equal(new[] { lToday + "_data_0.json" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(lRoot, "json-fr")), Path.GetFileName));
        Assert.Equal("Accueil à jour", DataManager.GetInstance().GetNode("home", "fr").Name);
        Assert.Null(DataManager.GetInstance().GetNode("poi", "fr"));
        Assert.Equal("Home", DataManager.GetInstance().GetNode("home", "en").Name);
        Assert.Equal(new[] { lToday + "_styles_0.json" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(lRoot, Style.cStylesFolder)), Path.GetFileName));
        // The served (255,128,0) reads back as 1, 128/255, 0.
        Assert.Equal(new UnityEngine.Color(1f, 128f / 255f, 0f, 1f), Style.GetStyle("default").GetColor(WorldModuleStyle.water_sea_color));
    }

    [Fact]
    public void MediaAreDownloadedWithThumbnailsAndFoundByTheLookups()
    {
        Serve();
        Start(Site());

        MediaManager lMedia = MediaManager.GetInstance();
        Assert.Equal(2048, lMedia.GetTexture(mHost + "/media/photo.png").width);
        // Thumbnails are found by file name without extension.
        Assert.Equal(new[] { 210, 6 }, new[] { lMedia.GetTexture("photo", getThumbnail: true).width, lMedia.GetTexture("photo", getThumbnail: true).height });
        Assert.Equal(40, lMedia.GetTexture("plan", getThumbnail: true).width);
        Assert.Equal(32, lMedia.GetSprite("38_landmarks_texture").texture.width);
        Assert.Equal(16, Style.GetStyle("default").GetSprite(CompassModuleStyle.Background).texture.width);
        Assert.Equal("%PDF-1.4", File.ReadAllText(lMedia.GetFile(mHost + "/media/guide.pdf")));
        // A lookup by file name returns the path inside the Media folder.
        Assert.Equal(Path.Combine(lMedia.MediaFolder, "visite.mp4"), lMedia.GetFile("visite.mp4"));
        Assert.Equal("[]", File.ReadAllText(lMedia.GetFile("38_landmarks_infos.json")));
        Assert.Null(lMedia.GetSprite("absent.png"));
    }

    [Fact]
    public void WithTheServerStoppedTheKioskStartsWithTheFilesItHas()
    {
        string lRoot = Site();
        // Put in the Media folder after Site empties it, so the logo URL resolves to a file
        // already on disk.
        WriteImage(Path.Combine(MediaManager.GetInstance().MediaFolder, "logo.png"), 4, 4);

        string lOutput = Start(lRoot);

        // Nothing is served: the French download logs this error, and the older content and the
        // blue style stay in use.
        Assert.Contains("erreur lors du chargement du fichier de données " + mHost + "/json/fr.json", lOutput);
        Assert.Equal("Office de tourisme", DataManager.GetInstance().GetNode("poi", "fr").Name);
        Assert.Equal(new UnityEngine.Color(0f, 0f, 1f, 1f), Style.GetStyle("default").GetColor(WorldModuleStyle.water_sea_color));
        Assert.NotNull(MediaManager.GetInstance().GetSprite(mHost + "/media/logo.png"));
    }

    [Fact]
    public void ADemoMachineKeepsTheDataItHas()
    {
        Serve();
        string lRoot = Site(true);

        Start(lRoot);

        Assert.Equal("Office de tourisme", DataManager.GetInstance().GetNode("poi", "fr").Name);
        Assert.Equal(new UnityEngine.Color(0f, 0f, 1f, 1f), Style.GetStyle("default").GetColor(WorldModuleStyle.water_sea_color));
    }

    [Fact]
    public void AKeptOrFailedFolderDoesNotStopTheOtherDownloads()
    {
        Serve();
        // Demo keeps the French folder, which has a file, yet English content still loads.
        Start(Site(true));
        Assert.Equal("Home", DataManager.GetInstance().GetNode("home", "en")?.Name);

        // Without the French file on the server its download fails; English content and styles
        // still arrive.
        File.Delete(Path.Combine(mServed, "json/fr.json"));
        Start(Site());
        Assert.Equal("Home", DataManager.GetInstance().GetNode("home", "en")?.Name);
        Assert.Equal(new UnityEngine.Color(1f, 128f / 255f, 0f, 1f), Style.GetStyle("default").GetColor(WorldModuleStyle.water_sea_color));
    }
}
