/*
 * Writes style JSON into a new temporary StreamingAssets folder and loads it through Style, then
 * checks how values are parsed and looked up by reference, how a module style file merges with
 * loaded styles, and how a text style reaches a Text component.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StyleTests
{
    private static string WriteStyles(string pJson)
    {
        // A new GUID folder per call keeps each test's style files apart.
        string lRoot = Path.Combine(Path.GetTempPath(), "kiosk-styles-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(lRoot, Style.cStylesFolder));
        File.WriteAllText(Path.Combine(lRoot, Style.cStylesFolder, "20260101_styles_0.json"), pJson);
        // Style.LoadStyles reads under Application.streamingAssetsPath, so the path must point to
        // the new folder before the load.
        Application.streamingAssetsPath = lRoot;
        Style.LoadStyles();
        return lRoot;
    }

    [Fact]
    public void ValuesAreParsedFromTheStyleFiles()
    {
        WriteStyles("[{\"ref\":\"default\",\"CompassModule_BackgroundImage\":\"fond.png\",\"CamRotatorModule_Size\":\"(120,80)\"},"
            + "{\"ref\":\"tourisme\",\"WorldModule_water_sea_color\":\"(255,128,0)\",\"DptMenuListItem_backColor\":\"(0,0,255,51)\","
            + "\"CompassModule_Position\":\"( 1.5 , -2 )\"}]");
        Style lStyle = Style.GetStyle("tourisme");

        // Components run from 0 to 255 and are divided by 255, and a missing alpha becomes 1:
        // (255,128,0) gives (1, 0.502, 0, 1), and alpha 51 below gives 0.2.
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), lStyle.GetColor(WorldModuleStyle.water_sea_color));
        Assert.Equal(0.2f, lStyle.GetColor(DptMenuListItemStyle.bgColor).a, 3);
        Assert.Equal(new Vector2(1.5f, -2f), lStyle.GetVec2(CompassModuleStyle.Position));
        // This key and the size below exist only in the default entry, yet the tourisme style
        // answers with them.
        Assert.Equal("fond.png", lStyle.GetString(CompassModuleStyle.Background));
        Assert.Equal(new Vector2(120, 80), lStyle.GetVec2(CamRotatorModuleStyle.Size));
        // Size appears in no entry.
        Assert.False(lStyle.InfoExistAndNotNullOrEmpty(CompassModuleStyle.Size));
        Assert.Same(Style.GetStyle("default"), Style.GetStyle("inconnu"));
    }

    [Fact]
    public void ModuleStylesMergeAndTextStylesApply()
    {
        string lRoot = WriteStyles("[{\"ref\":\"HomeTxt\",\"fontSize\":\"32\",\"color\":\"(0,255,0)\"}]");
        string lModuleFile = Path.Combine(lRoot, "module_styles.json");
        File.WriteAllText(lModuleFile, "[{\"ref\":\"HomeTxt\",\"font\":\"Roboto\"},{\"ref\":\"ligne_1\",\"WelvavioBreadcrumbStyle_color\":\"(10,20,30)\"}]");
        Style.LoadStyleFromModule(lModuleFile);
        Text lText = new GameObject("t").AddComponent<Text>();

        Style.ApplyOnText("HomeTxt", lText);

        Assert.Equal(32, lText.fontSize);
        Assert.Equal(new Color(0f, 1f, 0f, 1f), lText.color);
        Assert.Equal("Roboto", lText.font.name);
        Assert.Contains("(10,20,30)", Style.GetStyle("ligne_1").GetAllValues());
        // HomeTxt, present in both files, counts once, taking its size and colour from one and its
        // font from the other, so only two styles remain.
        Assert.Equal(2, Style.GetAllStyles().Count);
    }
}
