/*
 * Loads the French test content and a small English file into the DataManager singleton through
 * its setup coroutine, stepping the player loop by hand until it ends. It then checks node lookup
 * by id and URL, the tree of each language, copies between trees and the skipping of a copy whose
 * source is absent. Each load uses a fresh temporary streaming-assets folder and first resets the
 * player loop, reloads the config and resets the singleton, so no test sees another's data.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class DataManagerTests
{
    /// <summary>
    /// Static because the Load coroutine is static; it is set only once Setup has finished.
    /// </summary>
    private static bool mLoaded;

    private static IEnumerator Load()
    {
        yield return DataManager.GetInstance().Setup();
        mLoaded = true;
    }

    /// <summary>
    /// Loads the test content in French, and an English file whose entry copies a French node.
    /// </summary>
    private static DataManager LoadContent(string pEnglish = "{\"menu\":[{\"id\":\"home\",\"name\":\"Home\",\"menu\":[{\"id\":\"sentier\",\"copy_id\":\"sentier\"}]}],\"legend\":[{\"id\":\"l1\",\"name\":\"Legend\"}]}")
    {
        string lRoot = Path.Combine(Path.GetTempPath(), "kiosk-data-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(lRoot, "json-fr"));
        Directory.CreateDirectory(Path.Combine(lRoot, "json-en"));
        // The French file is copied from the data folder three levels above the test binaries, and
        // the English file takes the same dated name.
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "../../../data/json-fr/20260101_data_0.json"), Path.Combine(lRoot, "json-fr", "20260101_data_0.json"));
        File.WriteAllText(Path.Combine(lRoot, "json-en", "20260101_data_0.json"), pEnglish);
        File.WriteAllText(Path.Combine(lRoot, "config.json"), "{\"flux\":{\"languages\":[\"en\",\"fr\"]}}");
        // The streaming-assets path must be set before Config.Load reads config.json from it.
        PlayerLoop.Reset();
        Application.streamingAssetsPath = lRoot;
        Config.Load();
        DataManager.GetInstance().Reset();
        mLoaded = false;
        CoroutineObject.GetInstance().StartCoroutine(Load());
        // Steps the loop by hand, as nothing else runs the coroutine here.
        while (!mLoaded)
        {
            PlayerLoop.Step();
        }
        return DataManager.GetInstance();
    }

    [Fact]
    public void ContentTreeGetsUrlsSkipsVirtualNodesAndCopies()
    {
        DataManager lData = LoadContent();

        Assert.Equal("/home/poi", lData.GetNode("poi").Url);
        Assert.Equal("Sentier des crêtes", lData.GetNode("/home/sentier/").Name);
        Assert.Null(lData.GetNode("virtuel"));
        Assert.Equal(new[] { "poi", "sentier", "zone", "poi_" }, lData.GetNode("home").Children.ConvertAll(pNode => pNode.Id));
        Assert.Equal("12", lData.GetNode("poi").SnapId);
        Assert.Same(lData.GetNode("home"), lData.GetParentNode(lData.GetNode("sentier")));
        Assert.Equal("Office de tourisme", lData.GetNode("poi_").Name);
        Assert.IsType<Point>(lData.GetNode("poi_").MapObject);
    }

    [Fact]
    public void EachLanguageHasItsTreeAndCopiesComeFromTheCurrentOne()
    {
        DataManager lData = LoadContent();

        Assert.Equal("Home", lData.GetNode("home", "en").Name);
        Assert.Equal("Accueil", lData.GetNode("home", "fr").Name);
        Assert.Equal("/legend/l1", lData.GetNode("l1", "en").Url);
        // The English entry declared as sentier is found as sentier_, with the name and track of
        // the French node it copies.
        Assert.Equal("Sentier des crêtes", lData.GetNode("sentier_", "en").Name);
        Assert.IsType<Track>(lData.GetNode("sentier_", "en").MapObject);
        Assert.Equal(8, lData.GetAllNode().Count);
    }

    [Fact]
    public void ACopyOfAnAbsentNodeIsSkippedAndTheFollowingNodesLoad()
    {
        DataManager lData = LoadContent("{\"menu\":[{\"id\":\"home\",\"name\":\"Home\",\"menu\":[{\"id\":\"x\",\"copy_id\":\"absent\"},{\"id\":\"plan\",\"name\":\"Map\"}]}]}");

        Assert.Equal("Map", lData.GetNode("plan", "en")?.Name);
    }
}
