/*
 * Builds menu-tree JSON data files and matching style files for transit lines and zones from a
 * remote API, and fetches live departures for nearby stop areas. Setup reads each DataNode's
 * "instant-system" config and downloads the line catalogue once per base URL into linesNodeByUrl.
 * For each configured line or zone it looks up the catalogue entry, downloads directions and
 * timetables or zone geometry, and appends the nodes under the parent menu built by UtilsModule.
 * Styles produced along the way collect in stylesNodes and are written and loaded before the
 * generated data files. timeTableByStop is filled by DownloadTimeTables and read by
 * CreateStopPoints, so each timetable download must finish before that direction's stop points are
 * built.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using static InstantSystemModule;

/// <summary>
/// Keeps state across one Setup run: the line catalogues, the styles being collected, the timetable
/// of the direction being processed, and the departure URLs that GetDeparturesInfos uses later.
/// </summary>
public class InstantSystemModule : MonoBehaviour, IModule
{
   

    /// <summary>
    /// Style objects produced by CreateISStyle for each line and zone. Setup clears the list at its
    /// start. The list can hold null when a color fails to parse, and Setup filters these out
    /// before writing.
    /// </summary>
    private List<JSONNode> stylesNodes = new List<JSONNode>();

    /// <summary>
    /// Parsed line catalogue keyed by base URL, filled by DownloadLines. A missing key means that
    /// download failed, and CreateJSONFile then leaves the existing file in place.
    /// </summary>
    Dictionary<string, JSONNode> linesNodeByUrl = new Dictionary<string, JSONNode>();


    /// <summary>
    /// Timetable of the direction being processed: stop point id → hour → minutes in journey order.
    /// It is cleared before each direction's download, so it only describes one direction at a
    /// time.
    /// </summary>
    public Dictionary<string, Dictionary<int, List<int>>> timeTableByStop = new Dictionary<string, Dictionary<int, List<int>>>();

    /// <summary>
    /// Departure request entries per node, each stored as "url|key" and split apart again in
    /// GetDeparturesInfos. Entries are only added in this class, so a second Setup run adds to the
    /// existing lists.
    /// </summary>
    Dictionary<DataNode, List<string>> stopDepartureUrlsByNode = new Dictionary<DataNode, List<string>>();

    /// <summary>
    /// Setup the module
    /// </summary>
    /// <param name="pStyle">The style</param>
    /// <param name="pNode">List of nodes</param>
    /// <param name="pLanguage">Language to load</param>
    /// <returns></returns>
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        // A null list is treated as empty. Setup then only clears state and loads a style file
        // from an earlier run if one exists.
        pNode = pNode ?? new List<DataNode>();
        stylesNodes.Clear();
        List<string> fileToLoad = new List<string>();
        Dictionary<string, string> urlAndKey = new Dictionary<string, string>();
        Dictionary<DataNode, ISInfos> ISNodesAndInfos = new Dictionary<DataNode, ISInfos>();
        for (int i = 0; i < pNode.Count; i++) //fill dictonary baseUrl/key  (will prevent from downloading same line twice)
        {
            // Nodes without an "instant-system" entry are skipped entirely.
            JSONNode ISConfig = pNode[i].ModulesNode["instant-system"];
            if (ISConfig != null)
            {
                ISInfos infos = new ISInfos(ISConfig);
                if (infos.baseURL != null)
                {
                    // When two nodes share a base URL, the key of the first one is kept and the
                    // lines are downloaded once for both.
                    if (!urlAndKey.ContainsKey(infos.baseURL)) urlAndKey.Add(infos.baseURL, infos.apiKey);
                    // Only nodes with a base URL get a generated file. A node without one can
                    // still register stop-area departures below.
                    ISNodesAndInfos.Add(pNode[i], infos);
                }
                if (ISConfig["stopsDeparture"] != null)
                {
                    // The coroutine is yielded inline, so it runs to completion before the next
                    // node is examined.
                    yield return GetStopAreasDepartures(pNode[i], ISConfig["stopsDeparture"]);
                }
            }
        }
        // Cleared after the stop-area requests and before the line downloads, so lookups only see
        // catalogues fetched in this run.
        linesNodeByUrl.Clear();

        foreach(KeyValuePair<string,string> urlKey in urlAndKey)
        {
            // Downloads run one after another. A failed one leaves no entry for that URL.
            yield return DownloadLines(urlKey.Key, urlKey.Value);
        }

        //Create the node content
        string jsonFilepath = "";

        foreach (KeyValuePair<DataNode, ISInfos> kv in ISNodesAndInfos)
        {
            // The file name is the node name with every invalid file-name character dropped, plus
            // the language, placed in the media folder. For example, name "Tram" and language "fr"
            // give created_Tram_fr.json.
            jsonFilepath = Path.Combine(MediaManager.GetInstance().MediaFolder, "created_" + string.Concat(kv.Key.Name.Split(Path.GetInvalidFileNameChars())) + "_" + pLanguage + ".json");
          
            yield return CreateJSONFile(kv.Key, kv.Value, jsonFilepath);
            // A file is queued for loading even when CreateJSONFile skipped writing it, as long as
            // one from an earlier run exists.
            if (File.Exists(jsonFilepath)) fileToLoad.Add(jsonFilepath);
        }

        // Removes the styles whose color could not be parsed, because CreateISStyle returns null
        // for them.
        stylesNodes.RemoveAll(s => s == null);
        jsonFilepath = Path.Combine(MediaManager.GetInstance().MediaFolder, $"createdStyles_IS_{pLanguage}.json");
        // When no styles were produced, the previous style file is kept and is still loaded below
        // if present.
        if (stylesNodes.Count > 0)
        {
            JSONNode node = new JSONArray();

            for (int i = 0; i < stylesNodes.Count; i++)
            {
                node.Add(stylesNodes[i]);
            }
            File.WriteAllText(jsonFilepath, node.ToString(), System.Text.Encoding.UTF8);
        }
        Debug.Log("Load style : " + jsonFilepath);
        if (File.Exists(jsonFilepath))
            Style.LoadStyleFromModule(jsonFilepath); //load ressources of created style such as sprite
        //Now load data
        for(int i = 0; i < fileToLoad.Count; i++)
        {
            // Generated files are loaded one after another, each with the same language, and only
            // after the style file.
            yield return DataManager.GetInstance().LoadFileFromModule(fileToLoad[i], pLanguage);
        }
    }

    /// <summary>
    /// Create a json file containing all branch and its corresponding menu json
    /// Create also needed styles
    /// </summary>
    /// <param name="activationNode"></param>
    /// <param name="infos"></param>
    /// <param name="jsonFilepath"></param>
    /// <returns></returns>
    IEnumerator CreateJSONFile(DataNode activationNode, ISInfos infos, string jsonFilepath)
    {
        // A file written on the same local calendar day is reused. A file written yesterday at
        // 23:59 is rebuilt today, while one written this morning is kept as it is.
        if (File.Exists(jsonFilepath))
        {
            FileInfo fileInfo = new FileInfo(jsonFilepath);
            if (DateTime.Now.Day == fileInfo.LastWriteTime.Day && DateTime.Now.Month == fileInfo.LastWriteTime.Month && DateTime.Now.Year == fileInfo.LastWriteTime.Year)
            {
                yield break;
            }
        }

        //without the lines (download failed), the last file stays as it is
        if (!linesNodeByUrl.ContainsKey(infos.baseURL))
        {
            yield break;
        }

        JSONNode lastMenu;
        // lRoot is the document written to disk. lastMenu is the node whose "menu" receives the
        // line and zone nodes.
        JSONNode lRoot = UtilsModule.CreateParentStructure(activationNode, out lastMenu);

        for (int i = 0; i < infos.lines.Count; i++)
        {
            // Lines are processed in sequence, each waiting for its own direction and timetable
            // requests, so the menu keeps the config order. Zones follow after all lines.
            yield return CreateLineNode(infos.lines[i], infos, lastMenu["menu"]);
        }

        for (int i = 0; i < infos.zones.Count; i++)
        {
            yield return CreateZoneNode(infos.zones[i], infos, lastMenu["menu"]);
        }
        
        // Written only after every line and zone has finished. Names not found in the catalogue
        // are logged and left out.
        File.WriteAllText(jsonFilepath, lRoot.ToString(), System.Text.Encoding.UTF8);
    }

    IEnumerator CreateLineNode(string lineName, ISInfos infos, JSONNode father)
    {
        JSONNode lineNode = null;
        // An entry may take the form "operator|shortName". For example, "opA|5" gives operatorId
        // "opA" and lineName "5". Without a '|', any operator matches.
        string[] tabName = lineName.Split('|');
        string operatorId = "";
        if (tabName.Length > 1)
        {
            lineName = tabName[1];
            operatorId = tabName[0];
        }

        JSONNode lineData = linesNodeByUrl[infos.baseURL];

        // Scans the whole catalogue and keeps the last match. If several lines share a short name
        // and no operator is given, the later one in the list wins.
        for (int i = 0; i < lineData["lines"].Count; i++)
        {
            if (lineData["lines"][i]["sName"].Value == lineName)
            {
                if (operatorId == "" || lineData["lines"][i]["operatorId"].Value == operatorId)
                {
                    lineNode = lineData["lines"][i];
                }
            }
        }
        
        if (lineNode != null)
        {
            JSONNode result = new JSONObject();
            result["id"] = lineNode["id"];
            result["name"] = lineNode["lName"];
            if (result["content"] == null) result["content"] = new JSONObject();
            result["content"]["sName"] = lineNode["sName"];
            result["content"]["color"] = lineNode["color"];
            result["content"]["textColor"] = lineNode["textColor"];

            result["behaviour"] = new JSONObject();
            result["behaviour"]["main"] = infos.lineBhv["main"];
            result["behaviour"]["menu_item"] = infos.lineBhv["menu_item"];
            result["behaviour"]["breadcrumb"] = infos.lineBhv["breadcrumb"];
            // The style reference is the line id, which matches the ref that CreateISStyle gives
            // the style added below.
            result["behaviour"]["style"] = lineNode["id"];

            // DownloadTimeTables extends this same URL with the direction and "/timetables".
            string directionUrl = infos.baseURL + "/" + lineNode["id"] + "/directions";
            // Fills result with geometry, direction text and stop points before it is attached to
            // father.
            yield return DownloadLineDirectionAndSetLineGeometry(directionUrl, infos.apiKey, result);

            father.Add(result);
            // May add null when the line color cannot be parsed. Setup removes those entries.
            stylesNodes.Add(CreateISStyle(lineNode["id"], lineNode));
        }
        else
        {
            Debug.LogError($"{lineName} not found.");
        }
    }

    /// <summary>
    /// Fetches both directions of a line. The outward direction's geometry and stop points go into
    /// result itself. The return direction becomes a copy of result, with "_return" appended to its
    /// id, placed under result's menu.
    /// </summary>
    IEnumerator DownloadLineDirectionAndSetLineGeometry(string pUrl, string key, JSONNode result)
    {
        using (UnityWebRequest request = new UnityWebRequest(pUrl, UnityWebRequest.kHttpVerbGET))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("apiKey", key);
            request.SetRequestHeader("key", key);
            var lOp = request.SendWebRequest();
            // The request is polled every half second instead of being yielded directly, and the
            // URL is logged on each wait. Every request in this class uses the same loop.
            var lWaitHalf = new WaitForSeconds(0.5f);
            while (!lOp.isDone)
            {
                Debug.Log("Requesting : " + pUrl);
                yield return lWaitHalf;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {
                JSONNode returnJSON = JSON.Parse(request.downloadHandler.text);

                JSONNode outwardDirection =null;
                JSONNode returnDirection = null; 
                //the retunjson contain two direction, I take the "OUTAWRD" as main geometry
                for (int i = 0; i < returnJSON["directions"].Count; i++)
                {
                    // Any other direction value is ignored. If several entries share a type, the
                    // last one is used.
                    string dirType = returnJSON["directions"][i]["direction"];
                    if (dirType == "OUTWARD")
                    {
                        outwardDirection = returnJSON["directions"][i];
                    }
                    else if (dirType == "RETURN")
                    {
                        returnDirection = returnJSON["directions"][i];
                    }
                }

                if (outwardDirection != null)
                {
                    // Timetables are downloaded first because CreateStopPoints reads
                    // timeTableByStop for this direction. Clearing drops the stops of any previous
                    // line or direction.
                    timeTableByStop.Clear();
                    yield return DownloadTimeTables(pUrl, "OUTWARD", key);
                    string longestLine = "";
                    for (int i = 0; i < outwardDirection["shapes"].Count; i++)
                    {
                        //take the longest line to have less artefact if there is some polyline missed.
                        if (outwardDirection["shapes"][i].Value.Length > longestLine.Length)
                        {
                            longestLine = outwardDirection["shapes"][i];
                        }
                    }

                    // The encoded string length stands in for the point count. The chosen polyline
                    // is decoded to WGS84 points and then projected to Lambert 93.
                    List<GPSCoords> directionGPS = Conversion.DecodePolyline(longestLine);
                    for (int i = 0; i < directionGPS.Count; i++)
                    {
                        directionGPS[i] = Conversion.WGS84ToLambert93(directionGPS[i]);
                    }
                    // An empty or undecodable shape leaves the line without geometry, direction
                    // text or stop points for this direction.
                    if (directionGPS.Count > 0)
                    {
                        JSONNode geometryNode = new JSONObject();
                        geometryNode["type"] = "LineString";
                        geometryNode["coordinates"] = new JSONArray();
                        for (int i = 0; i < directionGPS.Count; i++)
                        {
                            JSONArray coords = new JSONArray();
                            // Projected values are truncated toward zero to integers, so 652341.87
                            // becomes 652341, and are written as [x, y].
                            coords.Add((int)directionGPS[i].longitude);
                            coords.Add((int)directionGPS[i].latitude);
                            geometryNode["coordinates"].Add(coords);
                        }
                        result["behaviour"]["world"] = new JSONObject();
                        result["behaviour"]["world"]["geometry"] = geometryNode;

                        if (result["content"] == null) result["content"] = new JSONObject();

                        result["content"]["direction"] = outwardDirection["display"];

                        CreateStopPoints(outwardDirection, result);

                    }
                }
                else
                {
                    Debug.LogError($"Fail to get OUTWARD direction ({pUrl}), directions count : {returnJSON["directions"].Count}");
                }

                //Outward direction is done, do the same for return
                if (returnDirection != null)
                {
                    // Cleared again so that the return stop points only see return timetables.
                    timeTableByStop.Clear();
                    yield return DownloadTimeTables(pUrl, "RETURN", key);
                    string longestLine = "";
                    for (int i = 0; i < returnDirection["shapes"].Count; i++)
                    {
                        //take the longest line to have less artefact if there is some polyline missed.
                        if (returnDirection["shapes"][i].Value.Length > longestLine.Length)
                        {
                            longestLine = returnDirection["shapes"][i];
                        }
                    }

                    List<GPSCoords> directionGPS = Conversion.DecodePolyline(longestLine);
                    for (int i = 0; i < directionGPS.Count; i++)
                    {
                        directionGPS[i] = Conversion.WGS84ToLambert93(directionGPS[i]);
                    }
                    if (directionGPS.Count > 0)
                    {
                        // Cloned after the outward pass, so the copy carries the outward name,
                        // behaviour and content. Geometry, direction and menu are then replaced
                        // for the return trip.
                        JSONNode saveResult = result.Clone();
                        JSONNode geometryNode = new JSONObject();
                        geometryNode["type"] = "LineString";
                        geometryNode["coordinates"] = new JSONArray();
                        for (int i = 0; i < directionGPS.Count; i++)
                        {
                            JSONArray coords = new JSONArray();
                            coords.Add((int)directionGPS[i].longitude);
                            coords.Add((int)directionGPS[i].latitude);
                            geometryNode["coordinates"].Add(coords);
                        }
                        saveResult["behaviour"]["world"] = new JSONObject();
                        saveResult["behaviour"]["world"]["geometry"] = geometryNode;
                        // For example, id "L1" becomes "L1_return". CreateStopPoints strips this
                        // suffix again for the stop styles.
                        saveResult["id"] += "_return";

                        if (saveResult["content"] == null) saveResult["content"] = new JSONObject();

                        saveResult["content"]["direction"] = returnDirection["display"];
                        CreateStopPoints(returnDirection, saveResult);
                        // Added after CreateStopPoints has replaced result's menu, so the return
                        // branch follows the outward stop points.
                        result["menu"].Add(saveResult);
                    }
                    
                }
            } 
            else
            {
                Debug.LogError($"Fail to download direction ({pUrl}) : {request.result} => {request.error}");
            }
           
        }
    }
    /// <summary>
    /// Fills timeTableByStop for one direction from the directions URL plus
    /// "/{directionId}/timetables". On failure the table stays as the caller cleared it, so the
    /// stops get no times.
    /// </summary>
    IEnumerator DownloadTimeTables(string pUrl, string directionId, string key)
    {
        pUrl += $"/{directionId}/timetables";
        using (UnityWebRequest request = new UnityWebRequest(pUrl, UnityWebRequest.kHttpVerbGET))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("apiKey", key);
            request.SetRequestHeader("key", key);
            var lOp = request.SendWebRequest();
            var lWaitHalf = new WaitForSeconds(0.5f);
            while (!lOp.isDone)
            {
                Debug.Log("Requesting : " + pUrl);
                yield return lWaitHalf;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {
                JSONNode returnJSON = JSON.Parse(request.downloadHandler.text);
                for (int i = 0; i < returnJSON["stopPoints"].Count; i++)
                {
                    // Every listed stop gets an entry even when it has no journeys, so
                    // CreateStopPoints still writes a "times" array for it.
                    timeTableByStop[returnJSON["stopPoints"][i]["id"]] =
                        new Dictionary<int, List<int>>();
                }

                // Ids are kept in response order. A journey's j-th time belongs to the j-th stop
                // point, so each journey must list its times in stop order.
                List<string> stopPointIds = Enumerable.Range(0, returnJSON["stopPoints"].Count).Select(i => (string)returnJSON["stopPoints"][i]["id"]).ToList();

                for (int i = 0; i < returnJSON["journeys"].Count; i++)
                {
                    JSONNode journeyNode = returnJSON["journeys"][i];
                    for (int j = 0; j < journeyNode["times"].Count; j++)
                    {
                        // For example, stops [A, B] and a journey with times 7:05 and 7:12 add
                        // minute 5 under hour 7 for A and minute 12 under hour 7 for B.
                        int hour = journeyNode["times"][j]["hours"].AsInt;
                        int minutes = journeyNode["times"][j]["minutes"].AsInt;
                        string stopPointId = stopPointIds[j];
                        if (!timeTableByStop[stopPointId].ContainsKey(hour))
                        {
                            timeTableByStop[stopPointId].Add(hour, new List<int>());
                        }
                        // Within an hour, minutes stay in journey order and are not sorted.
                        timeTableByStop[stopPointId][hour].Add(minutes);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces result's menu with one child per stop point of the direction. Each child is a Point
    /// geometry in Lambert 93 and carries the stop's timetable when timeTableByStop holds it.
    /// </summary>
    void CreateStopPoints(JSONNode direction, JSONNode result)
    {
        JSONNode stopPoints = direction["stopPoints"];
        result["menu"] = new JSONArray();
        for (int i = 0; i < stopPoints.Count; i++)
        {
            float lat = (float)stopPoints[i]["lat"];
            float lon = (float)stopPoints[i]["lon"];
            GPSCoords stopGPS = new GPSCoords(lon, lat);
            stopGPS = Conversion.WGS84ToLambert93(stopGPS);
            JSONNode pointNode = new JSONObject();

            string stopId = stopPoints[i]["id"];
            // Ids are scoped by the parent id. For example, parent "L1_return" and stop "S9" give
            // "L1_return-S9", so the same stop on both directions gets distinct nodes.
            pointNode["id"] = result["id"] + "-" + stopId;
            pointNode["name"] = stopPoints[i]["name"]; 
            pointNode["content"] = new JSONObject();
            pointNode["content"]["id_instantSystem"] = stopId;

            // Stops missing from the table get no "times" key at all.
            if (timeTableByStop.ContainsKey(stopId))
            {
                Dictionary<int, List<int>> timeTable = timeTableByStop[stopId];
                pointNode["content"]["times"] = new JSONArray();
                foreach (int key in timeTable.Keys)
                {
                    JSONObject hourNode = new JSONObject();
                    hourNode["hour"] = key;
                    hourNode["minutes"] = new JSONArray();
                    for (int j = 0; j < timeTable[key].Count; j++)
                    {
                        hourNode["minutes"].Add(timeTable[key][j]);
                    }
                    pointNode["content"]["times"].Add(hourNode);
                }
            }
            pointNode["behaviour"] = new JSONObject();
            pointNode["behaviour"]["main"] = "WelvavioStopPointPopup";
            pointNode["behaviour"]["menu_item"] = "NoMenuItem";
            // Return-direction stops reuse the line's own style, so "L1_return" becomes "L1".
            pointNode["behaviour"]["style"] = result["id"].Value.Replace("_return", "");

            pointNode["behaviour"]["world"] = new JSONObject();
            pointNode["behaviour"]["world"]["geometry"] = new JSONObject();
            pointNode["behaviour"]["world"]["geometry"]["type"] = "Point";
            pointNode["behaviour"]["world"]["geometry"]["coordinates"] = new JSONArray();
            // Truncated to integers, the same way as the line geometry.
            pointNode["behaviour"]["world"]["geometry"]["coordinates"].Add((int)stopGPS.longitude);
            pointNode["behaviour"]["world"]["geometry"]["coordinates"].Add((int)stopGPS.latitude);

            result["menu"].Add(pointNode);
        }
    }
    /// <summary>
    /// Uses the same lookup as CreateLineNode but fetches the line's todInformation instead of its
    /// directions. It adds no content or stop points, and it adds the style before the node.
    /// </summary>
    IEnumerator CreateZoneNode(string lineName, ISInfos infos, JSONNode father)
    {
        JSONNode lineNode = null;
        string[] tabName = lineName.Split('|');
        string operatorId = "";
        if (tabName.Length > 1)
        {
            lineName = tabName[1];
            operatorId = tabName[0];
        }


        JSONNode lineData = linesNodeByUrl[infos.baseURL];

        for (int i = 0; i < lineData["lines"].Count; i++)
        {
            if (lineData["lines"][i]["sName"].Value == lineName)
            {
                if (operatorId == "" || lineData["lines"][i]["operatorId"].Value == operatorId)
                {
                    lineNode = lineData["lines"][i];
                }
            }
        }

        if (lineNode != null)
        {
            JSONNode result = new JSONObject();
            result["id"] = lineNode["id"];
            result["name"] = lineNode["lName"];

            result["behaviour"] = new JSONObject();
            result["behaviour"]["main"] = infos.lineBhv["main"];
            result["behaviour"]["menu_item"] = infos.lineBhv["menu_item"];
            result["behaviour"]["breadcrumb"] = infos.lineBhv["breadcrumb"];
            result["behaviour"]["style"] = lineNode["id"];
            string zoneInfoUrl = infos.baseURL + "/" + lineNode["id"] + "/todInformation";
            yield return DownloadZoneInfoAndSetGeometry(zoneInfoUrl, infos.apiKey, result);
            stylesNodes.Add(CreateISStyle(lineNode["id"], lineNode));
            father.Add(result);
        }
        else
        {
            Debug.LogError($"{lineName} not found.");
        }
    }

    /// <summary>
    /// The "geometries" field holds a JSON document stored as a string, and backslashes are
    /// stripped before parsing it. Only the first feature's geometry is used. Its coordinates are
    /// treated as rings of [lon, lat] pairs, as in a GeoJSON Polygon.
    /// </summary>
    IEnumerator DownloadZoneInfoAndSetGeometry(string pUrl, string key, JSONNode result)
    {
        using (UnityWebRequest request = new UnityWebRequest(pUrl, UnityWebRequest.kHttpVerbGET))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("apiKey", key);
            request.SetRequestHeader("key", key);
            var lOp = request.SendWebRequest();
            var lWaitHalf = new WaitForSeconds(0.5f);
            while (!lOp.isDone)
            {
                Debug.Log("Requesting : " + pUrl);
                yield return lWaitHalf;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {
                JSONNode returnJSON = JSON.Parse(request.downloadHandler.text);

                //geometries
                string geometriesText = returnJSON["geometries"].Value.Replace("\\", "");
                JSONNode geometryJson = JSON.Parse(geometriesText);

                result["behaviour"]["world"] = new JSONObject();
                // The parsed geometry node is attached directly, so the loop below edits the
                // attached node in place.
                result["behaviour"]["world"]["geometry"] = geometryJson["features"][0]["geometry"];
                JSONNode coordinatesNode = result["behaviour"]["world"]["geometry"]["coordinates"];
                for (int i = 0; i < coordinatesNode.Count; i++)
                {
                    for (int j = 0; j < coordinatesNode[i].Count; j++)
                    {
                        GPSCoords coordWGS = new GPSCoords(coordinatesNode[i][j][0], coordinatesNode[i][j][1]);
                        coordWGS = Conversion.WGS84ToLambert93(coordWGS);
                        // Unlike line geometry, the projected values are written back as floats
                        // without truncation.
                        coordinatesNode[i][j][0] = coordWGS.longitude;
                        coordinatesNode[i][j][1] = coordWGS.latitude;
                    }
                }

            } else
            {
                Debug.LogError($"Fail to download direction ({pUrl}) : {request.result} => {request.error}");
            }
        }
    }

	/// <summary>
	/// Requests each stored departure URL for the node in turn and passes every parsed stop area to
	/// callBack once at the end. An unknown node yields an empty list right away. A failing URL is
	/// logged and skipped, so the callback still runs.
	/// </summary>
	public IEnumerator GetDeparturesInfos(DataNode pNode, UnityAction<List<DepartureInfos>> callBack)
	{
        List<DepartureInfos> infos = new List<DepartureInfos>();
        if (!stopDepartureUrlsByNode.ContainsKey(pNode))
        {
            callBack?.Invoke(infos);
            yield break; 
        }

        for (int i = 0; i < stopDepartureUrlsByNode[pNode].Count; i++)
        {
            // Entries are "url|key" as stored by GetStopAreasDepartures. Splitting on '|' takes
            // the first two parts.
            string url = stopDepartureUrlsByNode[pNode][i].Split('|')[0];
            string key = stopDepartureUrlsByNode[pNode][i].Split('|')[1];
            using (UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET))
            {
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("apiKey", key);
                request.SetRequestHeader("key", key);
                var lOp = request.SendWebRequest();
                var lWaitHalf = new WaitForSeconds(0.5f);
                while (!lOp.isDone)
                {
                    Debug.Log("Requesting : " + url);
                    yield return lWaitHalf;
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($"Fail to download stop areas ({url}) : {request.result} => {request.error}");
                    continue;
                }
                Debug.Log(request.downloadHandler.text);
                JSONNode node = JSON.Parse(request.downloadHandler.text);
                // The response produces one DepartureInfos per stop area.
                for (int j = 0; j < node["stopAreas"].Count; j++)
                {
                    DepartureInfos info = GetDepartureInfo(node["stopAreas"][j]);
                    infos.Add(info);
                }
            }
        }
        Debug.Log("Fin get departures");
        callBack?.Invoke(infos);
    }

    /// <summary>
    /// Converts one stop area into its name, its WGS84 position and a list of departure times per
    /// line and direction.
    /// </summary>
    DepartureInfos GetDepartureInfo(JSONNode departureNode)
    {
        DepartureInfos result = new DepartureInfos();
        result.StopName = departureNode["stopArea"]["name"];
        result.StopCoordsWGS = new GPSCoords(departureNode["stopArea"]["lon"].AsFloat, departureNode["stopArea"]["lat"].AsFloat);
        for (int i = 0; i < departureNode["lines"].Count; i++)
        {
            JSONNode departureLineNode = departureNode["lines"][i];
            string lineName = departureLineNode["line"]["lName"];
            string lineNumber = departureLineNode["line"]["sName"];
            Color lineColor;
            // Colors arrive without '#', so "FF0000" becomes "#FF0000" for parsing. The return
            // value of the parse is ignored.
            ColorUtility.TryParseHtmlString("#" + (string)departureLineNode["line"]["color"], out lineColor);
            Color textColor;
            ColorUtility.TryParseHtmlString("#" + (string)departureLineNode["line"]["textColor"], out textColor);

            for (int j = 0; j < departureLineNode["directions"].Count; j++)
            {
                JSONNode directionLine = departureLineNode["directions"][j];
                DepartureInfos.LineDir lineDir = new DepartureInfos.LineDir();
                lineDir.LineName = lineName;
                lineDir.LineNumber = lineNumber;
                lineDir.directionDisplay = directionLine["direction"]["display"];
                lineDir.direction = directionLine["direction"]["direction"];
                lineDir.lineColor = lineColor;
                lineDir.textColor = textColor;
                // Each direction uses a new LineDir object as its key, so keys never collide even
                // when two directions carry identical fields.
                result.departureByLine.Add(lineDir, new List<DateTime>());
                for (int k = 0; k < directionLine["times"].Count; k++)
                {
                    string time = directionLine["times"][k]["departureDateTime"];

                    // An unparseable time throws from DateTime.Parse, and the exception propagates
                    // out of GetDeparturesInfos.
                    result.departureByLine[lineDir].Add(DateTime.Parse(time));
                }
            }

        }
        return result;
    }

    /// <summary>
    /// Builds one style entry referenced by styleName. It sets the same RGB string on every color
    /// key and generates a pin sprite in that color. It returns null if the color cannot be parsed.
    /// </summary>
    JSONNode CreateISStyle(string styleName, JSONNode lineData)
    {
        JSONObject result = new JSONObject();
        result["ref"] = styleName;

        string color = lineData["color"];
        // Accepts colors with or without a leading '#'.
        if (!color.StartsWith("#")){
            color = "#" + color;
        }
        if (ColorUtility.TryParseHtmlString(color, out Color col))
        {
            // Channels are scaled from 0–1 to 0–255 and truncated, so #FF0000 gives "(255,0,0)".
            string stringColor = $"({(int)(col.r * 255)}";
            stringColor += $",{(int)(col.g * 255)}";
            stringColor += $",{(int)(col.b * 255)})";

            result["WelvavioBreadcrumbStyle_color"] = stringColor;
            result["WelvavioMenuItem_color"] = stringColor;
            result["WelvavioFicheItem_mainColor"] = stringColor;
            result["WelvavioFicheTransport_color"] = stringColor;
            result["WelvavioStopPointPopup_Color"] = stringColor;
            result["Track_mainColor"] = stringColor;
            result["Zone_mainColor"] = stringColor;

            // The sprite file name follows the same rule as the data file names: invalid file-name
            // characters are dropped.
            string spriteName = "created_" + string.Concat(styleName.Split(Path.GetInvalidFileNameChars())) + ".png";
            UtilsModule.CreatePinTextureForStopPoint(col, spriteName, true);
            result["Point_size"] = "(120,120)";
            result["Point_poi"] = spriteName;
            result["Point_poi_selected"] = spriteName;
        } else
        {
            Debug.LogError("can't convert " + color);
            return null;
        }


        return result;
    }

    /// <summary>
    /// Downloads the line catalogue for one base URL and stores it under that URL. The raw response
    /// is also written to instantSys.json in the working directory before the result is checked.
    /// </summary>
    IEnumerator DownloadLines(string pUrl, string key)
    {
        using (UnityWebRequest request = new UnityWebRequest(pUrl, UnityWebRequest.kHttpVerbGET))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("apiKey", key);
            request.SetRequestHeader("key", key);
            var lOp = request.SendWebRequest();
            var lWaitHalf = new WaitForSeconds(0.5f);
            while (!lOp.isDone)
            {
                Debug.Log("Requesting : " + pUrl);
                yield return lWaitHalf;
            }
            File.WriteAllText("instantSys.json", request.downloadHandler.text);
            if (request.result == UnityWebRequest.Result.Success)
            {
                // Add would throw for a URL already present. Setup clears the map first and passes
                // each URL only once.
                linesNodeByUrl.Add(pUrl, JSON.Parse(request.downloadHandler.text));
            }
            else
            {
                Debug.LogError($"Fail to download lines ({pUrl}) : {request.result} => {request.error}");
            }
        }
    }

    /// <summary>
    /// The IModule lifecycle members do nothing here, and SetMode accepts any mode by returning
    /// true.
    /// </summary>
    public void Activate(){}

    public void Deactivate() { }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateLanguage()
    {
    }

    public void UpdateModule() { }

    /// <summary>
    /// Finds stop areas within Config.Other.ISStopArea_Distance of Config.Other.TabCoord and
    /// records a departure URL for each one under refData. Each stop is projected to Lambert 93
    /// before the planar distance check, so TabCoord must be in that same projection.
    /// </summary>
    IEnumerator GetStopAreasDepartures(DataNode refData, JSONNode ISConfig)
    {

        using (UnityWebRequest request = new UnityWebRequest(ISConfig["base_url"], UnityWebRequest.kHttpVerbGET))
        {
            
            string url = ISConfig["base_url"];
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("apiKey", ISConfig["key"]);
            request.SetRequestHeader("key", ISConfig["key"]);
            var lOp = request.SendWebRequest();
            var lWaitHalf = new WaitForSeconds(0.5f);
            while (!lOp.isDone)
            {
                Debug.Log("Requesting : " + url);
                yield return lWaitHalf;
            }

            // On failure nothing is registered for the node in this run.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Fail to download stop areas ({url}) : {request.result} => {request.error}");
                yield break;
            }

            var node = JSON.Parse(request.downloadHandler.text);

            GPSCoords tabCoord = Config.Other.TabCoord;
            float distance = Config.Other.ISStopArea_Distance;
            string partialURL = ISConfig["completeURL"];
            for (int i = 0; i < node["stopAreas"].Count; i++)
            {
                var sAreaNode = node["stopAreas"][i];
                GPSCoords stopGPS = Conversion.WGS84ToLambert93(new GPSCoords(sAreaNode["lon"].AsFloat, sAreaNode["lat"].AsFloat));

                if (Vector2.Distance(tabCoord.ToVector2(), stopGPS.ToVector2()) < distance)
                {

                    if (!stopDepartureUrlsByNode.ContainsKey(refData))
                    {
                        stopDepartureUrlsByNode.Add(refData, new List<string>());
                    }
                    // completeURL is a format string. Its {0} receives the stop area id with any
                    // double quotes removed.
                    string departureUrl = string.Format(partialURL, sAreaNode["id"].Value.Replace("\"",""));
                        // The key is stored with the URL so that GetDeparturesInfos can send it
                        // with each request.
                        stopDepartureUrlsByNode[refData].Add(departureUrl + "|" + ISConfig["key"]);
                }
            }
        }
    }

    #region INFOS_STRUCT
    /// <summary>
    /// Per-node settings read from the "instant-system" config. lines and zones hold entries in the
    /// form "operator|shortName" or "shortName". lineBhv supplies the main, menu_item and
    /// breadcrumb behaviours copied onto each line and zone node.
    /// </summary>
    private struct ISInfos
    {
        public string baseURL;
        public string apiKey;
        public List<string> lines;
        public List<string> zones;
        public JSONNode lineBhv;

        public ISInfos(JSONNode pNode)
        {
            baseURL = pNode["base_url"];
            apiKey = pNode["key"];
            lines = new List<string>();
            for (int i = 0; i < pNode["lines"].Count; i++)
            {
                lines.Add(pNode["lines"][i]);
            }
            zones = new List<string>();
            for (int i = 0; i < pNode["zones"].Count; i++)
            {
                zones.Add(pNode["zones"][i]);
            }

            lineBhv = pNode["lineBhv"];
        }
    }

	/// <summary>
	/// Result of GetDepartureInfo: a stop area's name, its WGS84 position and its departure times
	/// keyed by line and direction.
	/// </summary>
	public class DepartureInfos
	{
		public class LineDir
		{
			public string LineNumber;
			public string LineName;
			public string directionDisplay;
			public string direction;
			public Color lineColor;
			public Color textColor;
		}
		public string StopName;
		public GPSCoords StopCoordsWGS;
		/// <summary>
		/// Keys are compared by reference, so a lookup needs the exact LineDir instance stored
		/// here.
		/// </summary>
		public Dictionary<LineDir, List<DateTime>> departureByLine = new Dictionary<LineDir, List<DateTime>>();
	}
	#endregion

}
