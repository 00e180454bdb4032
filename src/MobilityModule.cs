/*
 * Holds the itinerary search model and turns journey API JSON into it with SimpleJSON.
 * CalculateItinerary fills one of two JSON body templates with coordinates, time and modes and
 * posts it through a WebRequestUtils coroutine. Its callback parses the reply with
 * TextToItineraries into LastResearch and LastResearchInfo, then fires ItineraryComputed. Each
 * Itinerary owns its Paths and two flags, whose map objects exist only after CreateTracks, so
 * Show, Hide and Destroy act only on what was built. Setup builds the mobility menu only for the
 * Komura template, and UpdateMenu forwards to that menu when it exists.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

public class MobilityModule : MonoBehaviour, IModule
{
    /// <summary>
    /// One direction of a line timetable, with departures grouped by hour.
    /// </summary>
    public class TimeSheetInfos
    {
        public readonly string Direction;

        public readonly string Direction_Display;
        public readonly Dictionary<int, List<int>> MinutesByHour;

        public TimeSheetInfos(SimpleJSON.JSONNode pScheduleDirectionNode)
        {
            Direction = pScheduleDirectionNode["direction"]["direction"];
            Direction_Display = pScheduleDirectionNode["direction"]["display"];
            MinutesByHour = new Dictionary<int, List<int>>();
            // Each hours entry holds an hour and its minute list, e.g. {hour:7,
            // minutes:[{departure:5},{departure:35}]} gives MinutesByHour[7] = [5, 35]; a repeated
            // hour makes Dictionary.Add throw.
            JSONNode horaireNode = pScheduleDirectionNode["hours"];
            for (int i = 0; i < horaireNode.Count; i++)
            {
                List<int> minutes = new List<int>();
                for (int j = 0; j < horaireNode[i]["minutes"].Count; j++)
                {
                    minutes.Add(horaireNode[i]["minutes"][j]["departure"].AsInt);
                }
                MinutesByHour.Add(horaireNode[i]["hour"].AsInt, minutes);
            }
        }
    }

    /// <summary>
    /// The four placeholders _depart, destination, timming and modearray are replaced by plain text
    /// substitution; the ADDRESS| prefix stays in front of the coordinates.
    /// </summary>
    public const string dataTemplateDeparture = "{\"from\": {\"id\": \"ADDRESS|_depart\"},\"to\": {\"id\": \"ADDRESS|destination\"},\"departureDateTime\": \"timming\",\"modes\": modearray}";
    /// <summary>
    /// Same body as the departure template, but the time is sent as arrivalDateTime so the search
    /// targets the arrival.
    /// </summary>
    public const string dataTemplateArrival = "{\"from\": {\"id\": \"ADDRESS|_depart\"},\"to\": {\"id\": \"ADDRESS|destination\"},\"arrivalDateTime\": \"timming\",\"modes\": modearray}";
    public const string URLStart = "/mobility";
    public const string prefabSuffix = "_Mobility";
    public IMobilityMenu MobCanvas;
    /// <summary>
    /// One leg of an itinerary, with a single transport mode and its shape.
    /// </summary>
    public class Path
    {
        public Itinerary.Mode Mode;

        public GPSCoords[] WGSPoints;

        public TimeSpan TotalTime;

        public DateTime StartTime;
        public DateTime ArrivalTime;

        public float Distance;

        public SimpleJSON.JSONNode PathNode;
        public GameObject TrackGO;
        public Color Color;
        // Projeté au sol
        public Vector3[] WorldPoints;

        public Path(SimpleJSON.JSONNode pNode)
        {
            // The shape is an encoded polyline decoded to WGS84 points; a missing shape gives an
            // empty point array, so the track has no points.
            if (!String.IsNullOrEmpty(pNode["shape"]))
                WGSPoints = Utils.DecodePolylinePoints(pNode["shape"]).ToArray();
            else
            {
                Debug.LogError("shape null");
                Debug.Log(pNode);
                WGSPoints = new GPSCoords[0];
            }
            try
            {
                // Enum.Parse is case-sensitive, so the mode text must match a Mode name exactly;
                // anything else, including a missing value, becomes UNKNOWN.
                Mode = (Itinerary.Mode)Enum.Parse(typeof(Itinerary.Mode), pNode["mode"]);
            }
            catch (Exception ex)
            {
                Mode = Itinerary.Mode.UNKNOWN;
                Debug.LogWarning("Path with an unknown mode : " + pNode["mode"]);
            }
            // A malformed date throws here, and the exception leaves both the constructor and
            // TextToItineraries.
            ArrivalTime = DateTime.Parse(pNode["arrivaldatetime"]);
            StartTime = DateTime.Parse(pNode["startdatetime"]);
            // E.g. start 08:10 and arrival 08:25 give a TotalTime of 15 minutes.
            TotalTime = ArrivalTime - StartTime;
            Distance = pNode["distance"];

            // The raw node is kept because CreateTrack reads the vehicle color from it again.
            PathNode = pNode;
            ColorUtility.TryParseHtmlString("#" + PathNode["vehiclejourney"]["color"], out Color);
        }

        public void CreateTrack()
        {
            Color color;
            // Public transport legs use the vehicle color from the JSON, or red if it does not
            // parse; bike, walk and car have fixed colors, and every other mode is black.
            switch (Mode)
            {
                case Itinerary.Mode.TRAM:
                case Itinerary.Mode.BUS:
                case Itinerary.Mode.TRAIN:
                case Itinerary.Mode.AERIALLIFT:                    
                    if (ColorUtility.TryParseHtmlString("#" + PathNode["vehiclejourney"]["color"], out color))
                    {
                        CreateTrack(color);
                    }
                    else CreateTrack(Color.red);
                    break;

                case Itinerary.Mode.BIKE:
                    CreateTrack(Color.green);
                    break;

                case Itinerary.Mode.WALK:
                    CreateTrack(Color.white);
                    break;

                case Itinerary.Mode.CAR:
                    CreateTrack(Color.yellow);
                    break;

                default:
                    CreateTrack(Color.black);
                    break;
            }
            // New tracks start hidden; Itinerary.Show makes them visible.
            Hide();
        }

        public void CreateTrack(Color lineColor)
        {
            TrackBuilder.TrackInfos routeInfo = new TrackBuilder.TrackInfos(Style.GetStyle("default"));
            routeInfo.mainColor = lineColor;

            // Points go WGS84 to Lambert 93 to world space and are then dropped vertically onto
            // the terrain; WorldPoints keeps the projected result that Itinerary.CreateTracks
            // collects.
            GPSCoords[] lambertPoints = new GPSCoords[this.WGSPoints.Length];

            for (int i = 0; i < lambertPoints.Length; i++)
            {
                lambertPoints[i] = Conversion.WGS84ToLambert93(this.WGSPoints[i]);
            }
            WorldPoints = BaseApplication.GetInstance().CoordSystem.GPSToWorld(lambertPoints);

            WorldPoints = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(WorldPoints);

            // Show and Hide act on this object and do nothing until a track has been built.
            TrackGO = TrackBuilder.CreateTrack(WorldPoints, routeInfo, "name");
        }

        public void Show()
        {
            if (TrackGO != null)
                TrackGO.SetActive(true);
        }

        public void Hide()
        {
            if (TrackGO != null)
                TrackGO.SetActive(false);
        }

        public void Destroy()
        {
            // Only the track object is destroyed; the Path keeps its data.
            if (TrackGO != null) GameObject.Destroy(TrackGO);
        }
    }

    /// <summary>
    /// Info about a research of itineraries
    /// </summary>
    public class ResearchInfo
    {
        /// <summary>
        /// The endpoints as the API resolved them.
        /// </summary>
        public FromToInfo From;
        public FromToInfo To;

        /// <summary>
        /// Error text read from errormessagefr in the reply.
        /// </summary>
        public string errorMessagefr;
        public class FromToInfo
        {
            public string Type { get; private set; }
            public string Id { get; private set; }
            public string Name { get; private set; }
            public float Lat { get; private set; }
            public float Lon { get; private set; }
            public string City { get; private set; }
            public string PostalCode { get; private set; }
            public float Realtime { get; private set; }

            public override string ToString()
            {
                // E.g. "Station, 12345 Town".
                return Name + ", " + PostalCode + " " + City;
            }

            public FromToInfo(SimpleJSON.JSONNode json)
            {
                Type = json["type"];
                Id = json["id"];
                Name = json["name"];
                Lat = json["lat"].AsFloat;
                Lon = json["lon"].AsFloat;
                City = json["city"];
                PostalCode = json["postalCode"];
                Realtime = json["realTime"].AsFloat;
            }
        }

    }

    /// <summary>
    /// An itinerary between two points
    /// </summary>
    public class Itinerary
    {
        /// <summary>
        /// Names must match the API's mode strings exactly, because Path and TextToItineraries
        /// parse them case-sensitively.
        /// </summary>
        public enum Mode
        {
            WALK, BIKE, TRAM, BUS, CAR, TRAIN, AERIALLIFT, UNKNOWN, TRANSPORT, SCOOTER, VTC, RIDESHARING, PRIVATETAXI, RIDEHAILING, TOD, ALL
        }

        public GPSCoords GPSStartPoint;
        public GPSCoords GPSEndPoint;

        public TimeSpan TotalTime;
        public TimeSpan TotalTimeWalk;
        public DateTime StartTime;
        public DateTime ArrivalTime;

        /// <summary>
        /// TextToItineraries lists TRAM here as BUS, while each Path keeps its own parsed mode.
        /// </summary>
        public List<Mode> Modes = new List<Mode>();

        public string Criterion;

        public List<Path> Paths = new List<Path>();

        public SimpleJSON.JSONNode RefNode;

        /// <summary>
        /// All path points in path order, filled by CreateTracks.
        /// </summary>
        public Vector3[] WorldPoints;

        public GameObject startObj;
        public GameObject endObj;

        public void CreateTracks()
        {
            // Each path builds its track and then adds its projected points, so Paths must already
            // be parsed.
            List<Vector3> worldPoints = new List<Vector3>();
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].CreateTrack();
                worldPoints.AddRange(Paths[i].WorldPoints);
            }
            WorldPoints = worldPoints.ToArray();
            startObj = CreateFlag(GPSStartPoint, Color.green);
            endObj = CreateFlag(GPSEndPoint, Color.red);
        }



        private GameObject CreateFlag(GPSCoords wgs, Color pColor)
        {
            GPSCoords coords = Conversion.WGS84ToLambert93(wgs);
            Vector3 pos = BaseApplication.GetInstance().CoordSystem.GPSToWorld(coords);
            pos = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(pos);
            // The flag root stays inactive while every child is switched on, so Show and Hide only
            // need to toggle the root.
            GameObject go = Instantiate<GameObject>(Resources.Load<GameObject>("ItineraryFlag"));
            go.transform.position = pos;
            go.gameObject.SetActive(false);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                go.transform.GetChild(i).gameObject.SetActive(true);
            }
            // The prefab needs at least one Renderer, inactive ones included; reading material
            // gives that renderer its own material copy before it is colored.
            Renderer rend = go.GetComponentsInChildren<Renderer>(true)[0];
            rend.material.color = pColor;
            return go;
        }

        public void Show()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Show();
            }
            if (startObj!=null) startObj.SetActive(true);
            if (endObj != null) endObj.SetActive(true);
        }

        public void Hide()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Hide();
            }
            if (startObj != null) startObj.SetActive(false);
            if (endObj != null) endObj.SetActive(false);
        }

        public void Destroy()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Destroy();
            }
            GameObject.Destroy(startObj);
            GameObject.Destroy(endObj);
        }
    }

    /// <summary>
    /// Results of the last search, replaced by each reply and set to an empty list when the request
    /// fails.
    /// </summary>
    public List<Itinerary> LastResearch;
    public ResearchInfo LastResearchInfo;

    /// <summary>
    /// Called after every reply handled by this module, whether or not it succeeded.
    /// </summary>
    public UnityAction ItineraryComputed;
   
    public IEnumerator Setup(Style pStyle,List<DataNode> pNode=null, string pLanguage = "fr")
    {
        // Only the Komura template builds a menu; other templates finish at once and leave
        // MobCanvas null.
        switch (Config.Other.Template)
        {
            case "Komura":
                List<DataNode> nodes = DataManager.GetInstance().GetNodeAndChildren("mobility_lines");
                BaseApplication.GetInstance().Disp3D.AddGroup("mobility", nodes);
                BaseApplication.GetInstance().CameraMgr.SetRectView(new Rect(0.2f, 0.2f, 0.5f, 0.5f), new Rect(0.2f, 0.2f, 0.5f, 0.5f));
                // E.g. "Komura_Mobility"; the created menu is parented to the main canvas at
                // position zero.
                string prefab = Config.Other.Template + prefabSuffix;
                GameObject go;
                MobCanvas = Utils.CreateObjectWithInterface<IMobilityMenu>(prefab, typeof(IMobilityMenu), out go);
                MobCanvas.Init();
                MobCanvas.RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
                MobCanvas.RectTr.anchoredPosition = Vector2.zero;
                break;
            default:
                break;
        }
        yield break;
    }

    public void UpdateMenu(String url)
    {
        if(MobCanvas!= null) MobCanvas.UpdateMenu(url);
    }

    public void UpdateModule()
    {
    }

    public void UpdateLanguage()
    {

    }

    public void Activate() { }

    public void Deactivate() { }

    public bool SetMode(int pMode)
    {
        // Ignores pMode and always reports success.
        return true;
    }

    public List<TimeSheetInfos> TextToTimesheetInfos(string jsonTxt)
    {
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(jsonTxt);
        List<TimeSheetInfos> listTS = new List<TimeSheetInfos>();
        // A reply that does not parse, or has no directions, gives an empty list.
        if (jsonNode != null && jsonNode["directions"] != null && jsonNode["directions"].Count > 0)
        {
            for (int i = 0; i < jsonNode["directions"].Count; i++)
            {
                listTS.Add(new TimeSheetInfos(jsonNode["directions"][i]));
            }
        }
        return listTS;
    }

    public List<Itinerary> TextToItineraries(string jsonTxt)
    {
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(jsonTxt);
        List<Itinerary> itineraries = new List<Itinerary>();

        // The raw reply is written to result.json in the working directory, replacing any earlier
        // file, before it is read.
        System.IO.File.WriteAllText("result.json", jsonTxt);

       
        try
        {
           new GPSCoords(jsonNode["from"]["lon"].AsFloat, jsonNode["from"]["lat"].AsFloat);
           new GPSCoords(jsonNode["to"]["lon"].AsFloat, jsonNode["to"]["lat"].AsFloat);
        }
        catch
        {
            
        }
        // Built fresh on every call, even when the reply holds no journeys.
        LastResearchInfo = new ResearchInfo();
        LastResearchInfo.From = new ResearchInfo.FromToInfo(jsonNode["from"]);
        LastResearchInfo.To = new ResearchInfo.FromToInfo(jsonNode["to"]);
        LastResearchInfo.errorMessagefr = jsonNode["errormessagefr"];

        // Without a journeys array the result is an empty list, which still replaces LastResearch.
        if (jsonNode["journeys"] != null)
        {
            for (int i = 0; i < jsonNode["journeys"].Count; i++)
            {
                Itinerary itineraryInfo = new Itinerary();
                itineraryInfo.RefNode = jsonNode["journeys"][i];
                itineraryInfo.Modes = new List<Itinerary.Mode>();
               
               
                JSONNode itineraryNode = jsonNode["journeys"][i];
                JSONNode pathsNode = itineraryNode["paths"];
                if (pathsNode != null)
                    for (int j = 0; j < pathsNode.Count; j++)
                    {
                        Path path = new Path(pathsNode[j]);
                        itineraryInfo.Paths.Add(path);

                    }

                for(int j=0; j< itineraryNode["modes"].Count; j++)
                {
                    // Unrecognized mode text becomes UNKNOWN, and TRAM is folded into BUS; e.g.
                    // ["WALK","TRAM"] gives [WALK, BUS].
                    Itinerary.Mode mod = Enum.TryParse((string)itineraryNode["modes"][j], out Itinerary.Mode lMode) ? lMode : Itinerary.Mode.UNKNOWN;
                    if (mod == Itinerary.Mode.TRAM) mod = Itinerary.Mode.BUS;
                    itineraryInfo.Modes.Add(mod);
                }
                // An itinerary listing no modes is treated as walking only.
                if (itineraryInfo.Modes.Count == 0)
                {
                    itineraryInfo.Modes.Add(Itinerary.Mode.WALK);
                }

                 // Start and end points come from the top-level from and to nodes, so every
                 // itinerary shares them.
                 itineraryInfo.GPSStartPoint = new GPSCoords(jsonNode["from"]["lon"].AsFloat, jsonNode["from"]["lat"].AsFloat);
                 itineraryInfo.GPSEndPoint = new GPSCoords(jsonNode["to"]["lon"].AsFloat, jsonNode["to"]["lat"].AsFloat);
                 itineraryInfo.ArrivalTime = DateTime.Parse(itineraryNode["arrivaldatetime"]);
                 itineraryInfo.StartTime = DateTime.Parse(itineraryNode["realstartdatetime"]);
                 // Totals are in seconds, e.g. 1800 gives 30 minutes.
                 itineraryInfo.TotalTime = TimeSpan.FromSeconds(itineraryNode["totaltime"].AsFloat);
                 itineraryInfo.TotalTimeWalk = TimeSpan.FromSeconds(itineraryNode["totaltimewalker"].AsFloat);
                 itineraryInfo.Criterion = itineraryNode["criterion"];


                        

                itineraries.Add(itineraryInfo);
            }
        }
        LastResearch = itineraries;
        return itineraries;
    }

    /*****************Compute itinerary with key from IS *******************/


    public void CalculateItinerary(SearchAdressInfo departure, SearchAdressInfo destination, DateTime selectedDate, int hour, int minute, bool arrivalTime, string modes)
    {
        Debug.Log("Compute itinerary");
        string From;
        string To;
        GPSCoords gps = departure.GpsCoord;
        // Same formatting as the drag pin uses: three decimals with a dot, as "lon,lat".
        string lon_f = gps.x.ToString("0.000").Replace(",", ".");
        From = lon_f + "," + gps.y.ToString("0.000").Replace(",", ".");

        GPSCoords gps2 = destination.GpsCoord;
        string lon = gps2.x.ToString("0.000").Replace(",", ".");
        To = lon + "," + gps2.y.ToString("0.000").Replace(",", ".");

        // The DateTime has no kind, so ToUniversalTime treats it as local time; e.g. hour 8 and
        // minute 30 on the chosen day are sent as that local 08:30 converted to UTC.
        DateTime cur = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, hour, minute, 0); ;
        Debug.Log("date : "+cur.ToString("yyyy-MM-dd  HH:mm:ss"));
        string datetime = cur.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        string url = Config.Modules.Mobility.Mobility_IS_Url + "/journeys?key=" + Config.Modules.Mobility.Mobility_IS_Key;
        string dataTemplateOpti = dataTemplateDeparture;
        if (arrivalTime)
            dataTemplateOpti = dataTemplateArrival;

        dataTemplateOpti = dataTemplateOpti.Replace("_depart", From).Replace("destination", To).Replace("timming", datetime);

        // A trailing comma marks a list the caller opened but did not close: the comma is dropped
        // and "]" is added, e.g. "[\"BUS\",\"WALK\"," becomes "[\"BUS\",\"WALK\"]". The
        // placeholder is then gone, so the later replacements change nothing.
        if (modes.EndsWith(","))
        {
          modes = modes.Remove(modes.Length - 1)+ "]";
          dataTemplateOpti =  dataTemplateOpti.Replace("modearray", modes);
        }
        // Empty modes fall back to seven default modes; any other value is inserted as it is and
        // must already be JSON array text.
        if (string.IsNullOrEmpty(modes))
            dataTemplateOpti = dataTemplateOpti.Replace("modearray", "[\"WALK\",\"BIKE\",\"TRAM\",\"BUS\",\"CAR\",\"PRIVATETAXI\",\"RIDESHARING\"]");
        else dataTemplateOpti = dataTemplateOpti.Replace("modearray", modes);

        StartCoroutine(WebRequestUtils.SendRequest(url, "POST", dataTemplateOpti, OnItineraryComputed));
    }

    private void OnItineraryComputed(bool pRequestError, string pResult)
    {
        Debug.Log("computed : "+pResult);
        if (!pRequestError)
        {
            TextToItineraries(pResult);
        }
        else
        {
            LastResearch = new List<Itinerary>();
        }
        // Fires on failure too, after LastResearch has been replaced.
        ItineraryComputed?.Invoke();
    }
}
