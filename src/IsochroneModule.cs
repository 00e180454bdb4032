using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ORS;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Zones accessibles depuis la borne (isochrones d'openrouteservice), demandées à la préparation pour chaque profil,
/// en temps et en distance : donne le temps ou la distance de la plus petite zone qui contient un noeud.
/// </summary>
public class IsochroneModule : MonoBehaviour, IModule
{
    // Limites des zones demandées : en secondes (5 min à 1 h) et en mètres (1 à 50 km).
    private static readonly int[] cTimeRanges = { 300, 600, 900, 1200, 1800, 2700, 3600 };
    private static readonly int[] cDistanceRanges = { 1000, 2000, 5000, 10000, 20000, 50000 };

    private struct Isochrone
    {
        public TransportProfile Profile;
        public IsochroneRangeType RangeType;
        public float Value;
        public List<Vector3> Outline;
    }

    private readonly List<Isochrone> mIsochrones = new List<Isochrone>();

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        JSONArray lLocations = new JSONArray();
        lLocations.Add(ORSClient.ToJSON(ORSClient.GetKioskPosition()));
        foreach (TransportProfile lProfile in Enum.GetValues(typeof(TransportProfile)))
        {
            foreach (IsochroneRangeType lRangeType in Enum.GetValues(typeof(IsochroneRangeType)))
            {
                JSONObject lBody = new JSONObject();
                lBody["locations"] = lLocations;
                lBody["range_type"] = lRangeType.ToString().ToLowerInvariant();
                lBody["range"] = new JSONArray();
                foreach (int lRange in lRangeType == IsochroneRangeType.Time ? cTimeRanges : cDistanceRanges)
                {
                    lBody["range"].Add(lRange);
                }
                yield return ORSClient.Post("/v2/isochrones/{0}", lProfile, lBody, pResponse => AddIsochrones(lProfile, lRangeType, pResponse));
            }
        }
        Debug.Log("Zones accessibles depuis la borne : " + mIsochrones.Count);
    }

    /// <summary>
    /// Garde les zones de la réponse : pour chacune sa valeur et son contour dans le monde.
    /// </summary>
    private void AddIsochrones(TransportProfile pProfile, IsochroneRangeType pRangeType, JSONNode pResponse)
    {
        JSONNode lFeatures = pResponse?["features"];
        for (int i = 0; lFeatures != null && i < lFeatures.Count; ++i)
        {
            Isochrone lIsochrone = new Isochrone();
            lIsochrone.Profile = pProfile;
            lIsochrone.RangeType = pRangeType;
            lIsochrone.Value = lFeatures[i]["properties"]["value"].AsFloat;
            lIsochrone.Outline = new List<Vector3>(ORSClient.ToWorld(lFeatures[i]["geometry"]["coordinates"][0]));
            mIsochrones.Add(lIsochrone);
        }
    }

    /// <summary>
    /// Valeur de la plus petite zone du profil qui contient le noeud : "15 min", "1h30" ou "5 km", précédée de "< "
    /// si pLessThan ; vide si aucune ne le contient.
    /// </summary>
    public string GetStringOfSmallesZoneValue(DataNode pNode, IsochroneRangeType pRangeType, TransportProfile pProfile, bool pLessThan = false)
    {
        float lSmallest = float.MaxValue;
        if (ORSClient.GetPosition(pNode, out Vector3 lPosition))
        {
            foreach (Isochrone lIsochrone in mIsochrones)
            {
                if (lIsochrone.Profile == pProfile && lIsochrone.RangeType == pRangeType && lIsochrone.Value < lSmallest
                    && ZoneModule.RingContains(lIsochrone.Outline, lPosition))
                {
                    lSmallest = lIsochrone.Value;
                }
            }
        }
        if (lSmallest == float.MaxValue)
        {
            return "";
        }
        string lText;
        if (pRangeType == IsochroneRangeType.Distance)
        {
            lText = (lSmallest / 1000f).ToString("0.#", CultureInfo.InvariantCulture) + " km";
        }
        else
        {
            lText = Utils.SecondDurationToString(lSmallest);
        }
        return (pLessThan ? "< " : "") + lText;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return false;
    }

    public void UpdateModule()
    {
        // Les zones sont demandées une fois, à la préparation.
    }

    public void UpdateLanguage()
    {
        // Les zones ne dépendent pas de la langue.
    }
}
