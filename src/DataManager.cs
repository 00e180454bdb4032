/*
 * Reads the JSON files saved in each language folder and builds trees of DataNode objects, indexed
 * per language both by id and by URL path. Setup loads French first, then the other languages, one
 * file at a time. Each file's menu, legend, dynamic screen, satisfaction and mobility sections go
 * through LoadAllInfos. LoadAllInfos first flattens a section depth-first into mInfos, storing
 * each node's parent path, and then creates the nodes in that order. Because of that order a
 * parent is already indexed when its children look it up by URL. Nodes carrying copy_id are cloned
 * from an existing node instead of being built from their own JSON, and GetNode resolves a string
 * as an id first, then as a URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DataManager
{
    /// <summary>
    /// Pairs a JSON entry with its parent's URL path, the prefix to which the entry's own id is
    /// later appended.
    /// </summary>
    private struct Info
    {
        public readonly SimpleJSON.JSONNode Node;
        public readonly string URL;

        public Info(SimpleJSON.JSONNode pNode, string pURL)
        {
            Node = pNode;
            URL = pURL;
        }
    }

    /// <summary>
    /// Outer key is the language code; inner key is the node id.
    /// </summary>
    private Dictionary<string, Dictionary<string, DataNode>> mAllNodesById = new Dictionary<string, Dictionary<string, DataNode>>();
    /// <summary>
    /// Outer key is the language code; inner key is the node URL path such as "/a/b".
    /// </summary>
    private Dictionary<string, Dictionary<string, DataNode>> mAllNodesByUrl = new Dictionary<string, Dictionary<string, DataNode>>();

    private const string cDefaultLanguage = "fr";

    private const string cMenuTag = "menu";
    private const string cLegendTag = "legend";
    private const string cDynamicScreenTag = "dynamic_screen";
    private const string cMobilityTag = "mobility";
    private const string cAboutTag = "about";
    private const string cSnapTag = "snapshot";

    private const string cIdTag = "id";
    private const string cNameMenuTag = "nom";
    private const string cEltsMenuTag = "fiches";

    private const string cMediaTag = "media";


    private const string cIdCardTag = "id";

    public const string cStyleTag = "type";
    public const string cGeometryTag = "geometry";

    private static DataManager mInstance;

    /// <summary>
    /// Creates the single instance on the first call and returns the same one afterwards.
    /// </summary>
    public static DataManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new DataManager();
        }
        return mInstance;
    }

    private DataManager() { }

    public IEnumerator Setup()
    {
        mAllNodesById = new Dictionary<string, Dictionary<string, DataNode>>();
        List<string> languages = Config.Flux.GetLanguages();

        // Load first the French language
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadLanguage(cDefaultLanguage));

        // Then the rest
        languages.Remove(cDefaultLanguage);
        // French was loaded above and removed from the list, so it is not loaded twice.
        for (int i = 0; i < languages.Count; ++i)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(LoadLanguage(languages[i]));
        }
    }
    private IEnumerator LoadLanguage(string language = cDefaultLanguage)
    {
        LoadingManager.SetInfo("Chargements des langues (" + language + ")");

        // Reads the folder DataDownloader fills; Directory.GetFiles throws if the folder does not
        // exist.
        string jsonDirPath = Path.Combine(Application.streamingAssetsPath, "json-" + language);

        // Loads every file in the folder, including any earlier-day files the downloader did not
        // purge.
        foreach (string path in Directory.GetFiles(jsonDirPath))
        {
            Debug.Log("Load : " + path);
            yield return CoroutineObject.GetInstance().StartCoroutine(LoadFile(path, language));
        }
    }

    private IEnumerator LoadFile(string pPath, string pLanguage)
    {
        LoadingManager.SetInfo("Chargement des fichiers (" + pLanguage + ")");

        // Yields a frame so the status text is displayed before the synchronous read and parse.
        yield return null;

        Stopwatch sw1 = new Stopwatch();
        sw1.Start();
        string file = File.ReadAllText(pPath);
        sw1.Stop();
        Debug.Log("Lecture du fichier : " + sw1.ElapsedMilliseconds);
        sw1.Reset();
        sw1.Start();
        SimpleJSON.JSONNode AppNode = SimpleJSON.JSON.Parse(file);
        sw1.Stop();
        // Defaults to "" when about/snapshot/id is absent; the empty catch lets loading go on with
        // "" if reading that path throws.
        string snapId = "";
        try
        {
            if (AppNode[cAboutTag] != null && AppNode[cAboutTag][cSnapTag] != null && AppNode[cAboutTag][cSnapTag][cIdTag] != null)
            {
                snapId = (string)AppNode[cAboutTag][cSnapTag][cIdTag];
            }
        }
        catch
        {

        }
        // The third argument is the path prefix of each section, e.g. a menu item "a" with child
        // "b" gets "/a/b", and a legend item "x" gets "/legend/x".
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cMenuTag], pLanguage, "", snapId));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cLegendTag], pLanguage, "/legend", snapId));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cDynamicScreenTag], pLanguage, "/dynamicScreen", snapId));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode["satisfaction"], pLanguage, "/satisfaction", snapId));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cMobilityTag], pLanguage, "/mobility", snapId));
    }

    /// <summary>
    /// Loads only the menu section of the given file, marking every node with snapshot id "-1".
    /// </summary>
    public IEnumerator LoadFileFromModule(string pPath, string language = cDefaultLanguage)
    {
        string file = File.ReadAllText(pPath);
        SimpleJSON.JSONNode AppNode = SimpleJSON.JSON.Parse(file);
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cMenuTag], language, "", "-1"));
    }

    /// <summary>
    /// Creates the language dictionaries on first use, then clears the shared counters and mInfos,
    /// so each call must finish before the next begins, which the callers ensure by yielding on it.
    /// </summary>
    private IEnumerator LoadAllInfos(SimpleJSON.JSONNode pRoot, string pLanguage, string baseUrl = "", string snap = "")
    {
        if (!mAllNodesById.ContainsKey(pLanguage))
        {
            mAllNodesById.Add(pLanguage, new Dictionary<string, DataNode>());
        }

        if (!mAllNodesByUrl.ContainsKey(pLanguage))
        {
            mAllNodesByUrl.Add(pLanguage, new Dictionary<string, DataNode>());
        }

        totalNodes = 0;
        mInfos.Clear();

        LoadingManager.SetInfo("Chargement des données");
        yield return null;

        // Yielding the nested IEnumerator makes Unity run the traversal as a sub-coroutine, so all
        // of mInfos is filled before nodes are created.
        for (int i = 0; i < pRoot.Count; ++i)
        {
            yield return CreateDataInfoAndCount(pRoot[i], baseUrl);
        }

        // Creates nodes in traversal order and reports progress as i / count, e.g. 25 of 50 gives
        // 0.5; each node takes at least two frames.
        for (int i = 0; i < mInfos.Count; ++i)
        {
            yield return null;
            CreateData(mInfos[i], pLanguage, snap);
            LoadingManager.SetSecondCompletion((float)i / mInfos.Count);
            yield return null;
        }
    }

    private int totalNodes = 0;
    private int totalNodeLoaded = 0;

    private List<Info> mInfos = new List<Info>();


    /// <summary>
    /// Pre-order walk over "menu" then "fiches" children. A node whose "virtual" flag is true is
    /// neither recorded nor added to the path, so its children are attached to the virtual node's
    /// own parent path.
    /// </summary>
    private IEnumerator CreateDataInfoAndCount(SimpleJSON.JSONNode pData, string pURL)
    {

        if (string.IsNullOrEmpty((string)pData["virtual"]) || !pData["virtual"].AsBool)
        {
            string id = (string)pData[cIdTag];


            ++totalNodes;
            mInfos.Add(new Info(pData, pURL));

            // Only non-virtual nodes extend the path that their descendants receive.
            pURL += "/" + id;

        }
        else
        {
            UnityEngine.Debug.Log("ignore : " + (string)pData["name"]);
        }
        SimpleJSON.JSONNode lMenuNode = pData[cMenuTag];
        if (lMenuNode != null)
        {
            for (int i = 0; i < lMenuNode.Count; ++i)
            {
                yield return CreateDataInfoAndCount(lMenuNode[i], pURL);
            }
        }
        SimpleJSON.JSONNode lFichesNode = pData[cEltsMenuTag];
        if (lFichesNode != null)
        {
            for (int i = 0; i < lFichesNode.Count; ++i)
            {
                yield return CreateDataInfoAndCount(lFichesNode[i], pURL);
            }
        }
    }

    /// <summary>
    /// Builds one node from a flattened entry; its URL is the parent path plus "/" plus id.
    /// </summary>
    private void CreateData(Info pInfo, string pLanguage, string snap)
    {
        string id = (string)pInfo.Node[cIdTag];
        string url = pInfo.URL + "/" + id;

        string name = pInfo.Node["name"] != null ? "\n" + (string)pInfo.Node["name"] : "";
        LoadingManager.SetInfo("Chargement des données : " + name + "," + pLanguage + " ");

        // if node is already loaded in another language we copy the object
        if (pInfo.Node["copy_id"] != null)
        {
            // The single-argument GetNode searches the current LanguageManager language, not
            // pLanguage, for the node to copy; if none is found, nothing is created.
            DataNode nodeToCopy = GetNode((string)pInfo.Node["copy_id"]);
            if (nodeToCopy != null)
                DuplicateData(nodeToCopy, pInfo.URL, pLanguage, GetNode(pInfo.URL, pLanguage), snap);
        }
        else if (!mAllNodesById[pLanguage].ContainsKey(id))
        {
            string lName = (string)pInfo.Node["name"];
            if (string.IsNullOrEmpty(lName))
            {
                // Falls back to the "nom" key when "name" is missing or empty.
                lName = pInfo.Node[cNameMenuTag];
            }
            DataNode lNode = new DataNode(id, url, pInfo.Node, lName, snap);
            try
            {
                // A failure to build the map object is only logged; the node is still indexed
                // without one.
                lNode.MapObject = MapObject.CreateMapObject(lNode.Behaviour.WorldNode, lNode, lNode.Behaviour.WorldStyle);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("Error on creation of item " + url + " : " + e.Message);
            }

            // Dictionary.Add throws on a duplicate key, so a second node with the same URL would
            // stop the load.
            mAllNodesByUrl[pLanguage].Add(lNode.Url, lNode);
            mAllNodesById[pLanguage].Add(lNode.Id, lNode);

            // Works only because parents precede children in mInfos; top-level menu items have an
            // empty parent path and get no parent.
            DataNode lParent = GetNode(pInfo.URL, pLanguage);
            if (lParent != null && !string.IsNullOrEmpty(pInfo.URL))
            {
                lParent.AddChild(lNode);
            }
            ++totalNodeLoaded;
        }
    }

    private void LoadData(SimpleJSON.JSONNode pData, string pUrl, string pLanguage, DataNode pParent, string snap)
    {
        string id = (string)pData[cIdTag];
        if (string.IsNullOrEmpty(id))
        {
            UnityEngine.Debug.LogError(pUrl);
        }
        string url = pUrl + "/" + id;

        float lCompletion = totalNodeLoaded / (float)totalNodes;
        LoadingManager.SetSecondCompletion(lCompletion);
        string name = pData["name"] != null ? "\n" + (string)pData["name"] : "";
        LoadingManager.SetInfo("Chargement des données(" + lCompletion.ToString("0%") + ")" + name + " ");

        // if node is already loaded in another language we copy the object
        if (pData["copy_id"] != null)
        {
            DataNode nodeToCopy = GetNode((string)pData["copy_id"]);
            if (nodeToCopy != null)
                DuplicateData(nodeToCopy, pUrl, pLanguage, pParent, snap);
        }
        else if (!mAllNodesById[pLanguage].ContainsKey(id))
        {
            string lName = (string)pData["name"];
            if (string.IsNullOrEmpty(lName))
            {
                lName = pData[cNameMenuTag];
            }
            DataNode lNode = new DataNode(id, url, pData, lName, snap);
            try
            {
                lNode.MapObject = MapObject.CreateMapObject(lNode.Behaviour.WorldNode, lNode, lNode.Behaviour.WorldStyle);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("Error on creation of item " + url + " : " + e.Message);
            }
            SimpleJSON.JSONNode lMenuNode = pData[cMenuTag];
            if (lMenuNode != null)
            {
                for (int i = 0; i < lMenuNode.Count; ++i)
                {
                    LoadData(lMenuNode[i], url, pLanguage, lNode, snap);
                }
            }

            SimpleJSON.JSONNode lFichesNode = pData[cEltsMenuTag];
            if (lFichesNode == null)
            {
                lFichesNode = pData["fiche"];
            }
            if (lFichesNode != null)
            {
                for (int i = 0; i < lFichesNode.Count; ++i)
                {
                    LoadData(lFichesNode[i], url, pLanguage, lNode, snap);
                }
            }

            mAllNodesByUrl[pLanguage].Add(lNode.Url, lNode);
            mAllNodesById[pLanguage].Add(lNode.Id, lNode);

            if (pParent != null)
            {
                pParent.AddChild(lNode);
            }
        }
        else
        {
            DataNode duplicatedNode = mAllNodesById[pLanguage][id];

            SimpleJSON.JSONNode lMenuNode = pData[cMenuTag];
            if (lMenuNode != null)
            {
                for (int i = 0; i < lMenuNode.Count; ++i)
                {
                    LoadData(lMenuNode[i], url, pLanguage, duplicatedNode, snap);
                }
            }

            SimpleJSON.JSONNode lFichesNode = pData[cEltsMenuTag];
            if (lFichesNode == null)
            {
                lFichesNode = pData["fiche"];
            }
            if (lFichesNode != null)
            {
                for (int i = 0; i < lFichesNode.Count; ++i)
                {
                    LoadData(lFichesNode[i], url, pLanguage, duplicatedNode, snap);
                }
            }

            if (pParent != null && !pParent.Children.Contains(duplicatedNode))
            {
                pParent.AddChild(duplicatedNode);
            }
        }
        ++totalNodeLoaded;
    }


    /// <summary>
    /// Clones a node and its whole subtree under pUrl, appending "_" to each id, e.g. source "a"
    /// with child "b" becomes "a_" at pUrl/a_ and "b_" at pUrl/a_/b_. The copies share the source
    /// JSON and name.
    /// </summary>
    private void DuplicateData(DataNode pNodeToCopy, string pUrl, string pLanguage, DataNode pParent, string snap)
    {
        string id = pNodeToCopy.Id + "_";
        pUrl += "/" + id;

        DataNode lNode = new DataNode(id, pUrl, pNodeToCopy.JSONNode, pNodeToCopy.Name, snap);
        try
        {
            lNode.MapObject = MapObject.CreateMapObject(lNode.Behaviour.WorldNode, lNode, lNode.Behaviour.WorldStyle);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Error on creation of item " + pUrl + " : " + e.Message);
        }

        // Children are copied before the copy is indexed, so each subtree is registered bottom-up.
        for (int i = 0; i < pNodeToCopy.Children.Count; ++i)
        {
            DuplicateData(pNodeToCopy.Children[i], pUrl, pLanguage, lNode, snap);
        }

        if (pParent != null && !pParent.Children.Contains(lNode))
        {
            pParent.AddChild(lNode);
        }

        // Index entries are added only when the key is free, so if a key is already taken, the
        // earlier entry stays in the index, although the copy is still attached to its parent.
        if (!mAllNodesByUrl[pLanguage].ContainsKey(lNode.Url))
            mAllNodesByUrl[pLanguage].Add(lNode.Url, lNode);

        if (!mAllNodesById[pLanguage].ContainsKey(lNode.Id))
            mAllNodesById[pLanguage].Add(lNode.Id, lNode);
    }

    /// <summary>
    /// Concatenates the id index of each configured language, in list order, skipping languages
    /// that were never loaded.
    /// </summary>
    public List<DataNode> GetAllNode()
    {
        List<DataNode> nodes = new List<DataNode>();

        List<string> languages = Config.Flux.GetLanguages();

        for (int i = 0; i < languages.Count; ++i)
        {
            if (mAllNodesById.ContainsKey(languages[i]))
            {
                nodes.AddRange(mAllNodesById[languages[i]].Values);
            }
        }
        return nodes;
    }

    public List<DataNode> GetAllNode(string pLanguage)
    {
        List<DataNode> nodes = new List<DataNode>();

        if (mAllNodesById.ContainsKey(pLanguage))
        {
            nodes.AddRange(mAllNodesById[pLanguage].Values);
        }

        return nodes;
    }

    public DataNode GetNode(string pInfo)
    {
        return GetNode(pInfo, LanguageManager.CurrentLanguage);
    }

    /// <summary>
    /// Strips one trailing "/", e.g. "/a/b/" becomes "/a/b", then tries the string as an id before
    /// trying it as a URL, so an id match wins.
    /// </summary>
    public DataNode GetNode(string pInfo, string pLanguage)
    {
        if (mAllNodesById == null || !mAllNodesById.ContainsKey(pLanguage) || mAllNodesById[pLanguage] == null)
        {
            return null;
        }

        if (pInfo.EndsWith("/"))
        {
            pInfo = pInfo.Substring(0, pInfo.Length - 1);
        }

        if (mAllNodesById[pLanguage].ContainsKey(pInfo))
        {
            return mAllNodesById[pLanguage][pInfo];
        }
        else if (mAllNodesByUrl[pLanguage].ContainsKey(pInfo))
        {
            return mAllNodesByUrl[pLanguage][pInfo];
        }

        return null;
    }

    /// <summary>
    /// Breadth-first walk: the node itself comes first, then its children level by level; if the
    /// node is not found, the list is empty.
    /// </summary>
    public List<DataNode> GetNodeAndChildren(string pURL)
    {
        List<DataNode> lChildren = new List<DataNode>();
        DataNode lNode = GetNode(pURL);
        if (lNode != null)
        {
            Queue<DataNode> nodesInLine = new Queue<DataNode>();
            nodesInLine.Enqueue(lNode);
            while (nodesInLine.Count > 0)
            {
                DataNode lCurrent = nodesInLine.Dequeue();
                lChildren.Add(lCurrent);
                foreach (DataNode lChild in lCurrent.Children)
                {
                    nodesInLine.Enqueue(lChild);
                }
            }
        }

        return lChildren;
    }

    /// <summary>
    /// Drops the last "/segment" of the Url, e.g. "/a/b" gives "/a"; a top-level "/a" gives "",
    /// which matches nothing, so the result is null.
    /// </summary>
    public DataNode GetParentNode(DataNode pNode)
    {
        if (pNode == null)
        {
            return null;
        }

        return GetNode(pNode.Url.Substring(0, pNode.Url.LastIndexOf('/')));
    }

    /// <summary>
    /// Searches only the current language; the "is" test also matches subclasses of T and excludes
    /// nodes whose MapObject is null.
    /// </summary>
    public Dictionary<string, DataNode> GetAllNodeByMapObjectType<T>() where T : MapObject
    {
        Dictionary<string, DataNode> output = new Dictionary<string, DataNode>();

        if (mAllNodesById != null && mAllNodesById.ContainsKey(LanguageManager.CurrentLanguage))
        {
            foreach (KeyValuePair<string, DataNode> lPair in mAllNodesById[LanguageManager.CurrentLanguage])
            {
                if (lPair.Value.MapObject is T)
                {
                    output.Add(lPair.Key, lPair.Value);
                }
            }
        }

        return output;
    }

    public void Reset()
    {
        mAllNodesById.Clear();
        mAllNodesByUrl.Clear();
    }

    /// <summary>
    /// The language dictionaries must already exist, and Dictionary.Add throws if the id or URL is
    /// already present.
    /// </summary>
    public void AddData(DataNode newData, string language)
    {
        mAllNodesById[language].Add(newData.Id, newData);
        mAllNodesByUrl[language].Add(newData.Url, newData);
    }
}
