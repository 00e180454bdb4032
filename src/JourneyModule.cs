using System.Collections;
using System.Collections.Generic;
using ORS;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Itinéraires de la borne (Config.Other.TabCoord) aux noeuds, calculés par openrouteservice pour un mode de
/// déplacement et tracés sur la carte (TrackBuilder, couleur Track_mainColor du style du module).
/// </summary>
public class JourneyModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Un itinéraire calculé : son tracé sur la carte, sa durée en secondes, sa distance en mètres et ses points dans le monde.
    /// </summary>
    public struct Journey
    {
        public GameObject gameObject;
        public float Duration;
        public float Distance;
        public Vector3[] Points;
    }

    private readonly Dictionary<string, Journey> mJourneys = new Dictionary<string, Journey>();
    private Style mStyle;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        mStyle = pStyle;
        yield break;
    }

    /// <summary>
    /// Calcule l'itinéraire de la borne au noeud (voir ORSClient.GetPosition) pour le profil, le trace sur la carte puis
    /// le donne à pOnDone ; pOnError est appelé si le noeud n'est pas sur la carte ou si le service n'a pas répondu.
    /// </summary>
    public IEnumerator GetTrackFromDefaultCenter(DataNode pNode, TransportProfile pProfile, UnityAction<Journey> pOnDone, UnityAction pOnError = null)
    {
        JSONNode lRoute = null;
        if (ORSClient.GetPosition(pNode, out Vector3 lDestination))
        {
            JSONObject lBody = new JSONObject();
            lBody["coordinates"] = new JSONArray();
            lBody["coordinates"].Add(ORSClient.ToJSON(ORSClient.GetKioskPosition()));
            lBody["coordinates"].Add(ORSClient.ToJSON(lDestination));
            yield return ORSClient.Post("/v2/directions/{0}/geojson", pProfile, lBody, pResponse => lRoute = pResponse?["features"][0]);
        }
        if (lRoute == null || lRoute["geometry"]["coordinates"].Count == 0)
        {
            Debug.LogError("Pas d'itinéraire " + pProfile + " vers " + pNode.Url);
            pOnError?.Invoke();
            yield break;
        }

        IWorldManager lWorld = BaseApplication.GetInstance().WorldMng;
        Journey lJourney = new Journey();
        lJourney.Points = lWorld.VerticalProjectPositionsOnTerrain(ORSClient.ToWorld(lRoute["geometry"]["coordinates"]));
        lJourney.gameObject = TrackBuilder.CreateTrack(lJourney.Points, new TrackBuilder.TrackInfos(mStyle), "Journey " + pProfile + " " + pNode.Url);
        lJourney.Distance = lRoute["properties"]["summary"]["distance"].AsFloat;
        lJourney.Duration = lRoute["properties"]["summary"]["duration"].AsFloat;
        mJourneys[pNode.Url + " " + pProfile] = lJourney;
        Debug.Log("Itinéraire " + pProfile + " vers " + pNode.Url + " : " + Mathf.RoundToInt(lJourney.Distance) + " m, " + Mathf.RoundToInt(lJourney.Duration) + " s");
        pOnDone(lJourney);
    }

    /// <summary>
    /// L'itinéraire déjà calculé vers le noeud pour ce profil, tant que son tracé existe (les fiches le détruisent à leur fermeture).
    /// </summary>
    public bool JourneyAlreadyCalculated(DataNode pNode, TransportProfile pProfile, out Journey pJourney)
    {
        if (mJourneys.TryGetValue(pNode.Url + " " + pProfile, out pJourney) && pJourney.gameObject != null)
        {
            return true;
        }
        pJourney = default(Journey);
        return false;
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
        // Les itinéraires sont calculés à la demande.
    }

    public void UpdateLanguage()
    {
        // Les itinéraires ne dépendent pas de la langue.
    }
}
