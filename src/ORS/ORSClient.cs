using System;
using System.Collections;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;

namespace ORS
{
    /// <summary>
    /// Client du service d'itinéraires openrouteservice (adresse et clé : Config.Modules.Routing) : requêtes, et passage
    /// entre les coordonnées du service ([longitude, latitude] WGS84) et le monde.
    /// </summary>
    public static class ORSClient
    {
        /// <summary>
        /// Envoie pBody en POST au chemin pPath du service, où {0} est le nom du profil ("foot-walking"…),
        /// puis appelle pOnDone avec la réponse, ou null en cas d'erreur.
        /// </summary>
        public static IEnumerator Post(string pPath, TransportProfile pProfile, JSONNode pBody, Action<JSONNode> pOnDone)
        {
            string lProfile = Regex.Replace(pProfile.ToString(), "(?<!^)([A-Z])", "-$1").ToLowerInvariant();
            string lUrl = Config.Modules.Routing.ORS_Url.TrimEnd('/') + string.Format(pPath, lProfile);
            JSONNode lResponse = null;
            yield return WebRequestUtils.SendRequest(lUrl, "POST", pBody.ToString(), (pError, pText) => lResponse = pError ? null : JSON.Parse(pText), Config.Modules.Routing.ORS_Key);
            pOnDone(lResponse);
        }

        /// <summary>
        /// [longitude, latitude] WGS84 d'une position du monde.
        /// </summary>
        public static JSONArray ToJSON(Vector3 pWorldPosition)
        {
            GPSCoords lWgs = Conversion.Lambert93ToWGS84(BaseApplication.GetInstance().CoordSystem.WorldToGPS(pWorldPosition));
            JSONArray lCoordinates = new JSONArray();
            lCoordinates.Add(lWgs.longitude);
            lCoordinates.Add(lWgs.latitude);
            return lCoordinates;
        }

        /// <summary>
        /// Positions dans le monde (altitude 0) d'une liste de [longitude, latitude] WGS84.
        /// </summary>
        public static Vector3[] ToWorld(JSONNode pCoordinates)
        {
            GPSCoords[] lPoints = new GPSCoords[pCoordinates.Count];
            for (int i = 0; i < lPoints.Length; ++i)
            {
                lPoints[i] = Conversion.WGS84ToLambert93(new GPSCoords(pCoordinates[i][0].AsFloat, pCoordinates[i][1].AsFloat));
            }
            return BaseApplication.GetInstance().CoordSystem.GPSToWorld(lPoints);
        }

        /// <summary>
        /// Position du noeud dans le monde : son point, le départ de son tracé ou le centre de sa zone ; faux s'il n'est
        /// pas sur la carte.
        /// </summary>
        public static bool GetPosition(DataNode pNode, out Vector3 pPosition)
        {
            MapObject lObject = pNode.MapObject;
            pPosition = lObject is Track lTrack ? lTrack.Points[0] : lObject != null ? lObject.WorldCoordinates : Vector3.zero;
            return lObject != null;
        }

        /// <summary>
        /// La position de la borne (Config.Other.TabCoord) dans le monde.
        /// </summary>
        public static Vector3 GetKioskPosition()
        {
            return BaseApplication.GetInstance().CoordSystem.GPSToWorld(Config.Other.TabCoord);
        }
    }
}
