/*
 * Holds one search result as read-only fields and turns it into readable text. The constructor
 * classifies the result from a type string, and ToString lists the fields one per line.
 */
using System;
using System.Text;
using UnityEngine;

public class SearchAdressInfo {
        
    public enum TypeInfo {
        StopArea = 0,
        Address = 1,
        Unknown = -1
    }
    public readonly string Name;
    public readonly string Id;
    public readonly string Type;
    public readonly string[] Mode;
    public readonly Vector2 GpsCoord;
    public readonly TypeInfo Info;

    public SearchAdressInfo(string pName, string pId, string pType, string[] pMode, Vector2 pGPS,string typeInfo) {
        Name = pName;
        Type = pType;
        Id = pId;
        Mode = pMode;
        GpsCoord = pGPS;

        // Matching is exact and case-sensitive; any other value, null included, gives Unknown
        // (-1).
        switch (typeInfo) {
            case "ADDRESS":
                Info = TypeInfo.Address;
                break;
            case "STOPAREA":
                Info = TypeInfo.StopArea;
                break;
            default:
                Info = TypeInfo.Unknown;
                break;
        }
    }

    public override string ToString() {
        StringBuilder tStringBuilder = new StringBuilder();
        tStringBuilder.Append("Name : " + Name + "\n");
        tStringBuilder.Append("Id : " + Id + "\n");
        tStringBuilder.Append("Type : " + Type + "\n");
        tStringBuilder.Append("Mode :\n");
        // A null Mode array leaves the header with no entries under it; otherwise each mode gets
        // its own line.
        if (Mode != null) {
            foreach (string item in Mode) {
                tStringBuilder.Append(item + "\n");
            }
        }
        tStringBuilder.Append(string.Format("GpsCoord : {0}\n", GpsCoord));
        return tStringBuilder.ToString();
    }
}
