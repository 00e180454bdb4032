/*
 * Turns remote station lists into local menu data. For every node whose module settings hold a
 * "citiz" entry, Setup runs CreateJSon as a nested coroutine and waits one frame before the next
 * node. CreateJSon downloads the stations and rebuilds the node's ancestor chain with
 * CreateParentStructure. It appends one point item per station under the node's own entry, writes
 * the tree to created_<name>_<language>.json in the media folder and has DataManager load that
 * file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class CitizModule : MonoBehaviour, IModule
{
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        // A null list becomes empty, so Setup then does nothing.
        pNode = pNode ?? new List<DataNode>();
        for (int i = 0; i < pNode.Count; i++)
        {
            JSONNode currNode = pNode[i].ModulesNode["citiz"];
            if (currNode != null)
            {
                string filename = "created_" + pNode[i].Name + "_" + pLanguage + ".json";
                string jsonFilepath = Path.Combine(MediaManager.GetInstance().MediaFolder, filename);
                yield return CreateJSon(pNode[i], currNode, pLanguage, jsonFilepath);

                // wait frame
                yield return null;
            }
        }
    }


    private IEnumerator CreateJSon(DataNode pNode, JSONNode citiz, string language, string jsonFilepath)
    {
        JSONNode nodeMenu;
        JSONNode lRoot = CreateParentStructure(pNode, out nodeMenu);

        JSONNode bhv = citiz["childBhv"];
        string url = citiz["url_stations"];

        UnityWebRequest request = new UnityWebRequest(url);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("accept", "application/json");

        yield return request.SendWebRequest();

        // A failed download only skips this node: nothing is written, and Setup moves on to the
        // next one.
        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError(string.Format("fail to download {0} => {1} : {2}",url, request.result, request.error));
            request.Dispose();
            yield break;
        }

        JSONNode result = JSON.Parse(request.downloadHandler.text);
        request.Dispose();

        for(int i = 0; i < result.Count; ++i)
        {
            JSONNode station = result[i];
            
            GPSCoords wgs = new GPSCoords(station["gpsLongitude"].AsFloat, station["gpsLatitude"].AsFloat);
            Dictionary<string, string> content = new Dictionary<string, string>();
            content.Add("stationId", station["stationId"]);
			content.Add("city", station["city"]);
			content.Add("description", station["externalRemark"]);
            // The station name serves as both id and name, so two stations with the same name get
            // the same id.
            nodeMenu["menu"].Add(CreateJSonNode(station["name"], bhv, wgs,content));
        }
        File.WriteAllText(jsonFilepath, lRoot.ToString(), Encoding.UTF8);
        yield return DataManager.GetInstance().LoadFileFromModule(jsonFilepath, language);
    }

    /// <summary>
    /// Builds one menu item whose behaviour copies the main, menu_item, breadcrumb and style fields
    /// from the configured child behaviour, places it as a Point geometry, and copies each content
    /// pair into its content object.
    /// </summary>
    private JSONNode CreateJSonNode(string name, JSONNode bhv, GPSCoords wgs, Dictionary<string, string> content = null)
    {
        JSONNode node = new JSONObject();
        node["id"] = name;
        node["name"] = name;

        node["behaviour"] = new JSONObject();
        node["behaviour"]["main"] = bhv["main"];
        node["behaviour"]["menu_item"] = bhv["menu_item"];
        node["behaviour"]["breadcrumb"] = bhv["breadcrumb"];
        node["behaviour"]["style"] = bhv["style"];

        node["behaviour"]["world"] = new JSONObject();
        JSONNode geometry = node["behaviour"]["world"]["geometry"] = new JSONObject();
        geometry["type"] = "Point";
        geometry["coordinates"] = new JSONArray();
        var lambert = Conversion.WGS84ToLambert93(wgs);
        // WGS84 coordinates are converted to Lambert 93 and written as rounded whole-number
        // strings, e.g. 652345.7 becomes "652346".
        geometry["coordinates"].Add(lambert.longitude.ToString("0"));
        geometry["coordinates"].Add(lambert.latitude.ToString("0"));

        node["content"] = new JSONObject();
        if (content != null)
        {
            foreach (var item in content)
            {
                node["content"][item.Key] = item.Value;
            }
        }
        return node;
    }

    /// <summary>
    /// Walks from pNode up through GetParentNode until null, reverses the list to root-first order
    /// and nests each ancestor as {id, name, menu} inside the previous one's menu. For a chain A
    /// &gt; B &gt; C, root.menu[0] is A, whose menu[0] is B, whose menu[0] is C, and lastMenu ends
    /// at C's entry so that callers add children under pNode itself.
    /// </summary>
    internal static JSONNode CreateParentStructure(DataNode pNode, out JSONNode lastMenu)
    {
        JSONNode root = new JSONObject();
        root["menu"] = new JSONArray();
        lastMenu = root;

        List<DataNode> parents = new List<DataNode>();
        for (var p = pNode; p != null; p = DataManager.GetInstance().GetParentNode(p))
        {
            parents.Add(p);
        }
        parents.Reverse();

        for (int i = 0; i < parents.Count; i++)
        {
            DataNode part = parents[i];

            JSONNode node = new JSONObject();
            node["id"] = part.Id;
            node["name"] = part.Name;
            node["menu"] = new JSONArray();

            lastMenu["menu"].Add(node);

            lastMenu = node;
        }
        return root;
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateLanguage()
    {
    }

    public void UpdateModule()
    {
    }
}
