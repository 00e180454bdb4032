/*
 * Holds one map landmark read from a SimpleJSON node and links it to nearby landmarks.
 * LoadFromJson fills the fields and a private table of neighbour ids to distances.
 * SetNeighboursDistance can add entries to that table from GPS distances. SetNeighbours then
 * resolves the ids into the public Neighbours array, and ToJSon writes the fields and table back
 * out. Neighbours stays null until SetNeighbours runs, so that call must come before anything
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Pairs a resolved neighbour with its distance as held in the landmark's table.
/// </summary>
public struct NeighboursStruct {
    public Landmark landmark;
    public float distance;
    public NeighboursStruct(Landmark pLandmark, float pDistance) {
        landmark = pLandmark;
        distance = pDistance;
    }
}
public class Landmark {
    public String id;
    public int importance;
    public bool alwaysVisible = false;
    public String landmarkName;
    public Vector3 worldPos;
    public GPSCoords gpsPos;
    public int pixelIndex;
    /// <summary>
    /// Fade value raised and lowered by LandmarkModule, which keeps it between -0.2 and 1.
    /// </summary>
    public float alpha = 0;
    public Vector4 textureCoords = Vector4.zero;
    public String type;
    public bool isVisible = true;

    private const string cIdTag = "id";
    private const string cNameTag = "name";
    private const string cTypeTag = "type";
    private const string cAlwaysVisible = "alwaysVisible";
    private const string cImportanceTag = "importance";
    private const string cCoordsTag = "coords";
    private const string cNeighbours = "neighbours";
    private const string cTextureCoord = "textureCoords";

    public NeighboursStruct[] Neighbours;
    /// <summary>
    /// Neighbour id to distance. LoadFromJson stores distances multiplied by its scale, while
    /// SetNeighboursDistance stores raw distances on the GPS plane.
    /// </summary>
    private Dictionary<string, float> mNeighboursDistance = new Dictionary<string, float>();

    public static Landmark LoadFromJson(SimpleJSON.JSONNode pNode, float pScale) {
        // coords is a two-item array: item 0 goes in the first constructor slot and item 1 in the
        // third, with altitude 0. ToJSon writes longitude then latitude back in that order.
        GPSCoords gpsPos = new GPSCoords(pNode[cCoordsTag][0].AsFloat, 0, pNode[cCoordsTag][1].AsFloat);
        Landmark landmark = new Landmark();

        landmark.importance = pNode[cImportanceTag].AsInt;
        landmark.alwaysVisible = pNode[cAlwaysVisible].AsInt == 1;
        landmark.landmarkName = pNode[cNameTag];
        landmark.gpsPos = gpsPos;
        landmark.id = pNode[cIdTag].Value;
        landmark.type = "default";
        if (pNode[cTypeTag] != null) {
            landmark.type = pNode[cTypeTag].Value;
        }
        landmark.textureCoords = Utils.Str2Vec4(pNode[cTextureCoord].Value);
        landmark.mNeighboursDistance = new Dictionary<string, float>();
        var tNodeNeighbours = pNode[cNeighbours];
        if (tNodeNeighbours != null) {
            for (int i = 0; i < tNodeNeighbours.Count; i++) {
                // Each child's key is a neighbour id and its value a distance, stored scaled: 2.5
                // with scale 1000 becomes 2500.
                landmark.mNeighboursDistance.Add(tNodeNeighbours[i].Key, tNodeNeighbours[i].AsFloat * pScale);
            }
        }
        return landmark;
    }

    public void SetNeighbours(Dictionary<string, Landmark> allLandmaksById) {
        List<NeighboursStruct> tempNeighbours = new List<NeighboursStruct>();

        // Ids with no landmark in the lookup are dropped, so Neighbours can be shorter than the
        // table.
        foreach(string tKey in mNeighboursDistance.Keys) {
            if (allLandmaksById.ContainsKey(tKey) && mNeighboursDistance.ContainsKey(tKey)) {
                tempNeighbours.Add(new NeighboursStruct(allLandmaksById[tKey], mNeighboursDistance[tKey]));
            }
        }

        Neighbours = tempNeighbours.ToArray();

    }

    /// <summary>
    /// Adds every other landmark closer than pMaxDistance, measured between 2D GPS vectors. A
    /// landmark whose id is already in the table is logged as an error whatever its distance, and
    /// this includes ids loaded from JSON.
    /// </summary>
    public void SetNeighboursDistance(List<Landmark> pLandmarks, int pMaxDistance) {
        for (int i = 0; i < pLandmarks.Count; i++) {
            if (pLandmarks[i] != this) {
                float tDist = Vector2.Distance(gpsPos.ToVector2(), pLandmarks[i].gpsPos.ToVector2());
                if (tDist < pMaxDistance && !mNeighboursDistance.ContainsKey(pLandmarks[i].id)) {
                    mNeighboursDistance.Add(pLandmarks[i].id, tDist);
                } else if (mNeighboursDistance.ContainsKey(pLandmarks[i].id)) {
                    Debug.LogError("Two city with the same key : " + pLandmarks[i].id);
                }
            }
        }
    }

    public string ToJSon() {
        StringBuilder sb = new StringBuilder();
        // Each texture coordinate is rounded to a whole number, so (12.6, 3, 40, 8) becomes
        // "(13,3,40,8)".
        string tC = "(" + textureCoords.x.ToString("0") + "," + textureCoords.y.ToString("0") + "," + textureCoords.z.ToString("0") + "," + textureCoords.w.ToString("0") + ")";
        int tAlwaysVisible = alwaysVisible ? 1 : 0;

        sb.Append("{");
        sb.Append("\"" + cIdTag + "\":\"" + id + "\",");
        // The name passes through SimpleJSON's string node so it comes out quoted; a null name is
        // written as an empty string.
        sb.Append("\"" + cNameTag + "\":" + ((SimpleJSON.JSONNode)(landmarkName ?? "")).ToString() + ",");
        sb.Append(string.Format("\"" + cImportanceTag + "\":{0}," + "", importance));
        sb.Append(string.Format("\"" + cAlwaysVisible + "\":{0}," + "", tAlwaysVisible));
        sb.Append("\"" + cTextureCoord + "\":\"" + tC + "\",");
        // Longitude and latitude are rounded to whole units here, so any fraction is lost on a
        // round trip.
        sb.Append("\"" + cCoordsTag + "\":[" + gpsPos.longitude.ToString("0") + "," + gpsPos.latitude.ToString("0") + "],");
        sb.Append("\"" + cNeighbours + "\":");
            sb.Append("{");
            bool first = true;
            foreach (string tNeighbourId in mNeighboursDistance.Keys) {
                if (!first) {
                    sb.Append(",");
                }
                else {
                    first = false;
                }
                // Distances are written as stored, that is after any scale applied on load, and
                // rounded to whole numbers.
                sb.Append("\"" + tNeighbourId + "\":" + mNeighboursDistance[tNeighbourId].ToString("0"));
            }
            sb.Append("}");
        sb.Append("}");
        return sb.ToString();
    }
}
