using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Paramètres de la borne, lus dans StreamingAssets/config.json.
/// </summary>
public static class Config
{
    public const string cFileName = "config.json";

    private static JSONNode mRoot = new JSONObject();

    public static void Load()
    {
        string lPath = Path.Combine(Application.streamingAssetsPath, cFileName);
        mRoot = JSON.Parse(File.ReadAllText(lPath));
        Terrain.Load(mRoot["terrain"]);
        Debug.Log("Configuration : " + lPath);
    }

    /// <summary>
    /// Adresses des styles du projet.
    /// </summary>
    public static List<string> Styles()
    {
        return Utils.CreateListFromJSONTable(mRoot["styles"]);
    }

    /// <summary>
    /// Médias supplémentaires à télécharger.
    /// </summary>
    public static IEnumerable<string> GetURLs()
    {
        return Utils.CreateListFromJSONTable(mRoot["urls"]);
    }

    public static bool GetModuleActivation(string pName, bool pDefault = true)
    {
        JSONNode lNode = mRoot["modules"]["activation"][pName];
        return lNode == null ? pDefault : lNode.AsBool;
    }

    /// <summary>
    /// Une machine de démonstration garde les données déjà téléchargées.
    /// </summary>
    public static bool IsDemoMachine()
    {
        return mRoot["demo"].AsBool;
    }

    public static class Flux
    {
        public static List<string> GetLanguages()
        {
            return Utils.CreateListFromJSONTable(mRoot["flux"]["languages"]);
        }

        public static List<string> GetDataUrl(string pLanguage)
        {
            return Utils.CreateListFromJSONTable(mRoot["flux"]["data"][pLanguage]);
        }
    }

    public static class Modules
    {
        /// <summary>
        /// Modules activés : nom de la classe du module et son état.
        /// </summary>
        public static Dictionary<string, bool> GetActivations()
        {
            Dictionary<string, bool> lActivations = new Dictionary<string, bool>();
            foreach (KeyValuePair<string, JSONNode> lEntry in mRoot["modules"]["activation"])
            {
                lActivations.Add(lEntry.Key, lEntry.Value.AsBool);
            }
            return lActivations;
        }

        /// <summary>
        /// Codes des départements dont les noms de lieux sont affichés : "modules": { "landmarks": { "dpts": ["38"] } }.
        /// </summary>
        public static string[] GetDptLandmarks()
        {
            return Utils.CreateListFromJSONTable(mRoot["modules"]["landmarks"]["dpts"]).ToArray();
        }

        /// <summary>
        /// Mini-carte (MinimapModule) : "modules": { "minimap": { "image" (le média de la carte), "position" ("(x,y)", sa place
        /// depuis le coin haut droit de l'écran ; (-25,-25) sans elle), "boundaries" ([xmin, xmax, ymin, ymax] : l'étendue de
        /// l'image en Lambert-93) } }. Sans image, pas de mini-carte.
        /// </summary>
        public static class MiniMap
        {
            public static string Image
            {
                get { return mRoot["modules"]["minimap"]["image"].Value; }
            }

            public static string BlocPosition
            {
                get { return mRoot["modules"]["minimap"]["position"].Value; }
            }

            public static TerrainBoundaries Boundaries
            {
                get
                {
                    JSONNode lBounds = mRoot["modules"]["minimap"]["boundaries"];
                    return new TerrainBoundaries(lBounds[0].AsInt, lBounds[1].AsInt, lBounds[2].AsInt, lBounds[3].AsInt, 0, 0);
                }
            }
        }

        /// <summary>
        /// Identifiants des menus où le terrain passe en hiver : "modules": { "snow": ["ski"] }.
        /// </summary>
        public static string[] GetSnowMenuIds()
        {
            return Utils.CreateListFromJSONTable(mRoot["modules"]["snow"]).ToArray();
        }

        /// <summary>
        /// Calcul d'itinéraires (Instant System) : "modules": { "mobility": { "is_url", "is_key", "here" (nom de la borne) } }.
        /// </summary>
        public static class Mobility
        {
            public static string Mobility_IS_Url
            {
                get { return mRoot["modules"]["mobility"]["is_url"]; }
            }

            public static string Mobility_IS_Key
            {
                get { return mRoot["modules"]["mobility"]["is_key"]; }
            }

            /// <summary>
            /// Adresse de la borne, point de départ des itinéraires : nommée par "here", placée en Other.TabCoord,
            /// en WGS84 (x = longitude, y = latitude).
            /// </summary>
            public static SearchAdressInfo GetMobilityHere()
            {
                GPSCoords lHere = Conversion.Lambert93ToWGS84(Other.TabCoord);
                return new SearchAdressInfo(mRoot["modules"]["mobility"]["here"], "here", "ADDRESS", null, lHere.ToVector2(), "ADDRESS");
            }
        }

        /// <summary>
        /// Service d'itinéraires openrouteservice (JourneyModule, IsochroneModule) :
        /// "modules": { "routing": { "ors_url" (adresse, sans /v2), "ors_key" (clé, en-tête Authorization) } }.
        /// </summary>
        public static class Routing
        {
            public static string ORS_Url
            {
                get { return mRoot["modules"]["routing"]["ors_url"].Value; }
            }

            public static string ORS_Key
            {
                get { return mRoot["modules"]["routing"]["ors_key"].Value; }
            }
        }
    }

    public static class Other
    {
        /// <summary>
        /// Secondes sans interaction avant le retour à l'accueil.
        /// </summary>
        public static float Timeout
        {
            get { return mRoot["other"]["timeout"].AsFloat; }
        }

        /// <summary>
        /// Position de la borne, en Lambert-93.
        /// </summary>
        public static GPSCoords TabCoord
        {
            get { return new GPSCoords(mRoot["other"]["TabCoord"][0].AsFloat, mRoot["other"]["TabCoord"][1].AsFloat); }
        }

        /// <summary>
        /// Distance (mètres Lambert-93) de la borne sous laquelle InstantSystemModule suit les départs d'un arrêt.
        /// </summary>
        public static float ISStopArea_Distance
        {
            get { return mRoot["other"]["ISStopArea_Distance"].AsFloat; }
        }

        /// <summary>
        /// Vrai : le dénivelé d'une randonnée sans dénivelé dans son contenu est la somme de ses montées ; faux (par défaut) :
        /// l'écart entre ses altitudes extrêmes.
        /// </summary>
        public static bool UseCumulativeHeight
        {
            get { return mRoot["other"]["UseCumulativeHeight"].AsBool; }
        }

        /// <summary>
        /// Nom du gabarit de l'application (par exemple "Komura").
        /// </summary>
        public static string Template
        {
            get { return mRoot["other"]["template"]; }
        }
    }

    /// <summary>
    /// Terrain (WorldModule, ManualWorld, BorderingCloudsModule). Les chemins relatifs partent du dossier du terrain
    /// ("folder", lui-même relatif à StreamingAssets s'il n'est pas absolu) ; un chemin absent reste vide.
    /// </summary>
    public static class Terrain
    {
        public static string mntDataPath = "";
        public static string rgbDataPath = "";
        public static string tagDataPath = "";
        public static string minmaxfilepath = "";
        public static string mntNodataFilePath = "";
        public static string rgbNodataFilePath = "";
        public static string dataFilePath = "";
        public static string boundariesFilePath = "";
        public static string forestConfigPath = "";
        public static string waterConfigPath = "";
        public static int maxTileNbrToLoadPerFrame = 4;
        public static float rangeForFinestLOD = 0f;
        public static Vector2 TerrainOffset = Vector2.zero;
        public static Vector4 TerrainLimits = Vector4.zero;
        /// <summary>
        /// Vrai : le terrain est ManualWorld (un asset bundle, mntDataPath, et l'assembly de son code, rgbDataPath) ;
        /// faux par défaut : WorldModule.
        /// </summary>
        public static bool manualWorld = false;

        private static string mFolderPath = "";
        private static float? mSnowGradientLength;
        private static float? mSnowHeightThreshold;
        private static float? mSnowDarkness;

        public static string GetFolderPath()
        {
            return mFolderPath;
        }

        /// <summary>
        /// Réglages de la neige ; null : la valeur du shader reste.
        /// </summary>
        public static float? GetSnowGradientLength()
        {
            return mSnowGradientLength;
        }

        public static float? GetSnowHeightThreshold()
        {
            return mSnowHeightThreshold;
        }

        public static float? GetSnowDarkness()
        {
            return mSnowDarkness;
        }

        public static void Load(JSONNode pNode)
        {
            mFolderPath = Path.Combine(Application.streamingAssetsPath, pNode["folder"].Value ?? "");
            mntDataPath = ReadPath(pNode["mntDataPath"]);
            rgbDataPath = ReadPath(pNode["rgbDataPath"]);
            tagDataPath = ReadPath(pNode["tagDataPath"]);
            minmaxfilepath = ReadPath(pNode["minmaxfilepath"]);
            mntNodataFilePath = ReadPath(pNode["mntNodataFilePath"]);
            rgbNodataFilePath = ReadPath(pNode["rgbNodataFilePath"]);
            dataFilePath = ReadPath(pNode["dataFilePath"]);
            boundariesFilePath = ReadPath(pNode["boundariesFilePath"]);
            forestConfigPath = ReadPath(pNode["forestConfigPath"]);
            waterConfigPath = ReadPath(pNode["waterConfigPath"]);
            manualWorld = pNode["manualWorld"].AsBool;
            maxTileNbrToLoadPerFrame = pNode["maxTileNbrToLoadPerFrame"] != null ? pNode["maxTileNbrToLoadPerFrame"].AsInt : 4;
            rangeForFinestLOD = pNode["rangeForFinestLOD"].AsFloat;
            TerrainOffset = new Vector2(pNode["TerrainOffset"][0].AsFloat, pNode["TerrainOffset"][1].AsFloat);
            TerrainLimits = new Vector4(pNode["TerrainLimits"][0].AsFloat, pNode["TerrainLimits"][1].AsFloat,
                                        pNode["TerrainLimits"][2].AsFloat, pNode["TerrainLimits"][3].AsFloat);
            mSnowGradientLength = ReadOptionalFloat(pNode["snowGradientLength"]);
            mSnowHeightThreshold = ReadOptionalFloat(pNode["snowHeightThreshold"]);
            mSnowDarkness = ReadOptionalFloat(pNode["snowDarkness"]);
        }

        private static string ReadPath(JSONNode pNode)
        {
            string lPath = pNode.Value;
            return string.IsNullOrEmpty(lPath) ? "" : Path.Combine(mFolderPath, lPath);
        }

        private static float? ReadOptionalFloat(JSONNode pNode)
        {
            if (pNode == null)
            {
                return null;
            }
            return pNode.AsFloat;
        }
    }
}
