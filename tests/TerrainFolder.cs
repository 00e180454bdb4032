using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

/// <summary>
/// Writes a small terrain folder (see the README): node 03000000000 (625 m, level 10, its north-west corner at the world
/// origin = Lambert-93 (920000, 6580000)) and three of its four children at the finest level (312.5 m: NW, SW, NE; the
/// SE one has no data), their min/max lines and those of every ancestor, no-data tiles, boundaries, forest and water files, and
/// StreamingAssets/noData.png.
/// </summary>
public static class TerrainFolder
{
    public const string cParent = "03000000000";
    /// <summary>
    /// The index in this array gives the base height in Metres, so the order matters: 100 for the
    /// parent, then 200 NW, 300 SW, 400 NE.
    /// </summary>
    public static readonly string[] cTiles = { cParent, cParent + "0", cParent + "1", cParent + "2" };

    /// <summary>Heights of a tile in metres, row 0 north: its own base plus the row plus twice the column.</summary>
    public static float Metres(string pTile, int pRow, int pColumn)
    {
        // E.g. the NE child at row 66, column 66: 400 + 66 + 132 = 598 m.
        return 100f * (Array.IndexOf(cTiles, pTile) + 1) + pRow + 2 * pColumn;
    }

    /// <summary>Copies the shipped StreamingAssets/config.json and writes StreamingAssets/Terrain.</summary>
    public static void Write(string pStreamingAssets)
    {
        string lFolder = Path.Combine(pStreamingAssets, "Terrain");
        Directory.CreateDirectory(Path.Combine(lFolder, "mnt"));
        Directory.CreateDirectory(Path.Combine(lFolder, "rgb"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../StreamingAssets/config.json"), Path.Combine(pStreamingAssets, "config.json"), true);
        File.WriteAllText(Path.Combine(lFolder, "boundaries.txt"), "fullpyramid_topleft_realworld_xcoord=600000\nfullpyramid_topleft_realworld_ycoord=6900000\n"
            + "realworld_visible_xmin=920000\nrealworld_visible_xmax=920625\nrealworld_visible_ymin=6579375\nrealworld_visible_ymax=6580000\n");
        File.WriteAllText(Path.Combine(lFolder, "forest.txt"), "# forêts\nforest_scale_x=2\nforest_scale_y=3\ntesselation=8\n");
        File.WriteAllText(Path.Combine(lFolder, "water.txt"), "_SeaDepth=12\n_SeaColor=#336699\n_NoWave=1\n_BeachMaxSizeWaveCenter=5\n");
        List<string> lMinMax = new List<string>();
        // Every proper prefix of the parent, lengths 1 to 10, is an ancestor and takes the range
        // of all four tiles, 100 to 598.
        for (int i = 1; i < cParent.Length; i++)
        {
            lMinMax.Add(cParent.Substring(0, i) + " 100 598");
        }
        foreach (string lTile in cTiles)
        {
            // Heights grow with row and column, so the (0, 0) sample is the minimum and (66, 66)
            // the maximum.
            lMinMax.Add(lTile + " " + Metres(lTile, 0, 0) + " " + Metres(lTile, 66, 66));
            File.WriteAllBytes(Path.Combine(lFolder, "mnt", lTile + ".raw"), Heights(pRow => pColumn => Metres(lTile, pRow, pColumn)));
            // Green from the name length: 11 characters give 220, 12 give 240.
            WritePng(Path.Combine(lFolder, "rgb", lTile + ".png"), (byte)(lTile.Length * 20));
        }
        File.WriteAllLines(Path.Combine(lFolder, "minmax.txt"), lMinMax);
        // 0 m is stored as (0 + 1000) * 6 = 6000.
        File.WriteAllBytes(Path.Combine(lFolder, "nodata.raw"), Heights(pRow => pColumn => 0f));
        WritePng(Path.Combine(lFolder, "nodata.png"), 128);
        WritePng(Path.Combine(lFolder, "data.png"), 0);
        WritePng(Path.Combine(pStreamingAssets, "noData.png"), 200);
    }

    /// <summary>
    /// A whole StreamingAssets folder for the start: the shipped settings, the terrain, the test content in French,
    /// and beside it the repository's prefab layouts as Resources, as the player finds them. In a new temporary folder,
    /// or in the folder that the KIOSK_SITE environment variable names (to try the player on it, see the README).
    /// </summary>
    public static string WriteSite()
    {
        // With KIOSK_SITE set, that folder is deleted whole before being written.
        string lSite = Environment.GetEnvironmentVariable("KIOSK_SITE") ?? Path.Combine(Path.GetTempPath(), "kiosk-" + Guid.NewGuid().ToString("N"));
        if (Directory.Exists(lSite))
        {
            Directory.Delete(lSite, true);
        }
        string lRoot = Path.Combine(lSite, "StreamingAssets");
        Write(lRoot);
        // Linked rather than copied, so the player reads the repository's layouts as they are.
        Directory.CreateSymbolicLink(Path.Combine(lSite, "Resources"), Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../Resources")));
        Directory.CreateDirectory(Path.Combine(lRoot, "json-fr"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../data/json-fr/20260101_data_0.json"), Path.Combine(lRoot, "json-fr", "20260101_data_0.json"));
        // Content and downloaded media of an earlier test must not carry over.
        DataManager.GetInstance().Reset();
        foreach (string lFile in Directory.GetFiles(MediaManager.GetInstance().MediaFolder))
        {
            File.Delete(lFile);
        }
        return lRoot;
    }

    /// <summary>
    /// The site of WriteSite, with the JSON files of tests/data/&lt;pData&gt; (content, styles, texts) over its own; in them,
    /// {site} becomes the site's URL and {today} today's date.
    /// </summary>
    public static string WriteSite(string pData)
    {
        string lRoot = WriteSite();
        string lData = Path.Combine(AppContext.BaseDirectory, "../../../data", pData);
        foreach (string lFile in Directory.GetFiles(lData, "*.json", SearchOption.AllDirectories))
        {
            string lTarget = Path.Combine(lRoot, Path.GetRelativePath(lData, lFile));
            Directory.CreateDirectory(Path.GetDirectoryName(lTarget));
            // {site} becomes the file URI of StreamingAssets; {today} is the local date.
            File.WriteAllText(lTarget, File.ReadAllText(lFile).Replace("{site}", new Uri(lRoot).AbsoluteUri).Replace("{today}", DateTime.Now.ToString("yyyy-MM-dd")));
        }
        return lRoot;
    }

    /// <summary>67x67 little-endian UInt16, row 0 north, value = (metres + 1000) * 6.</summary>
    private static byte[] Heights(Func<int, Func<int, float>> pMetres)
    {
        byte[] lBytes = new byte[67 * 67 * 2];
        for (int i = 0; i < 67 * 67; i++)
        {
            // Row-major: row i / 67, column i % 67. E.g. 598 m gives 1598 * 6 = 9588; only heights
            // from -1000 m to about 9922 m fit a UInt16.
            BitConverter.TryWriteBytes(new Span<byte>(lBytes, i * 2, 2), (ushort)((pMetres(i / 67)(i % 67) + 1000f) * 6f));
        }
        return lBytes;
    }

    /// <summary>A square PNG of pSize pixels, all of the same green.</summary>
    internal static void WritePng(string pPath, byte pGreen, int pSize = 4)
    {
        byte[] lPixels = new byte[pSize * pSize * 4];
        for (int i = 0; i < lPixels.Length; i += 4)
        {
            // RGBA, 4 bytes a pixel: red and blue stay 0, alpha 255 makes it opaque.
            lPixels[i + 1] = pGreen;
            lPixels[i + 3] = 255;
        }
        using (FileStream lStream = File.Create(pPath))
        {
            new ImageWriter().WritePng(lPixels, pSize, pSize, ColorComponents.RedGreenBlueAlpha, lStream);
        }
    }
}
