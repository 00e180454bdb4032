using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using ICSharpCode.SharpZipLib.Zip;
using SimpleJSON;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using static Conversion;
using Debug = UnityEngine.Debug;

public class GTFSModule : MonoBehaviour, IModule
{
    private List<JSONNode> stylesNodes = new List<JSONNode>();

    #region GTFS
    public abstract class GTFSInfo
    {
        protected Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Does nothing with its arguments. The base constructor runs before the subclass body, so
        /// each subclass first replaces values with its own seeded dictionary and only then parses
        /// the row.
        /// </summary>
        public GTFSInfo(string descLine, string valuesLine)
        {
        }

        /// <summary>
        /// Fills only keys already present in data. Each subclass must seed its dictionary with
        /// every column it reads before calling this. Header columns with no seeded key are
        /// dropped, and seeded keys absent from the file stay "". Header names must match exactly,
        /// so a space after a comma in the header makes that column unknown.
        /// </summary>
        protected void InitializeFromFile(string descLine, string valuesLine, ref Dictionary<string, string> data)
        {
            string[] lDescLine = descLine.Split(',');
            // A quoted value may hold commas: split on the commas outside quotes only
            string[] lValuesLine = valuesLine.IndexOf('"') < 0 ? valuesLine.Split(',') : Regex.Split(valuesLine, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
            // The loop runs over the row's fields and reads the header at the same position. A row
            // must therefore not have more fields than the header. A shorter row leaves its
            // trailing columns at "".
            for(int i = 0; i < lValuesLine.Length; i++)
            {
                if (data.ContainsKey(lDescLine[i]))
                    data[lDescLine[i]] = lValuesLine[i].Replace("\"", "");
            }    
        }
    }

    /// <summary>
    /// An Agency represents a transit agency. The file agency.txt is a REQUIRED file, and at least one agency must be defined in the file.
    /// </summary>
    public class Agency : GTFSInfo
    {
        /// <summary>
        /// Every constructed row adds itself here; each GTFSInfo subclass's All list works the same
        /// way.
        /// </summary>
        public static List<Agency> All = new List<Agency>();

        public Agency(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "agency_id", "" }, /*!< Identifies a transit brand which is often synonymous with a transit agency. Note that in some cases, such as when a single
                                          agency operates multiple separate services, agencies and brands are distinct. This document uses the term "agency" in place of "brand".
                                          A dataset may contain data from multiple agencies. This field is REQUIRED when the dataset contains data for multiple transit agencies,
                                          otherwise it is optional. */
                { "agency_name", "" }, // Full name of the transit agency
                { "agency_url", "" }, // URL of the transit agency
                { "agency_timezone", "" }, // Timezone where the transit agency is located
                { "agency_lang", "" }, // Primary language used by this transit agency
                { "agency_phone", "" }, // A voice telephone number for the specified agency
                { "agency_fare_url", "" }, // URL of a web page that allows a rider to purchase tickets or other fare instruments for that agency online
                { "agency_email", "" } // Email address actively monitored by the agency's customer service department
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }
    }

    /// <summary>
    /// Stops represents individual locations where vehicles pick up or drop off passengers.
    /// </summary>
    public class Stops : GTFSInfo
    {
        public string Id => values["stop_id"];
        public string Name => values["stop_name"];
        /// <summary>
        /// Parsed on each read with the invariant culture, so "45.76" reads the same under any
        /// device locale. A missing or unparsable value is logged and gives 0.
        /// </summary>
        public float LatitudeWGS
        {
            get
            {
                float latitude = 0f;
                if (values.ContainsKey("stop_lat"))
                {
                    try
                    {
                        latitude = float.Parse(values["stop_lat"], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    catch { Debug.LogError("Fail to convert to float : " + values["stop_lat"]); }
                }
                return latitude;
            }
        }
        public float LongitudeWGS
        {
            get
            {
                float longitude = 0f;
                if (values.ContainsKey("stop_lon"))
                {
                    try
                    {
                        longitude = float.Parse(values["stop_lon"], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    catch { Debug.LogError("Fail to convert to float : " + values["stop_lon"]); }
                }
                return longitude;
            }
        }
        public GPSCoords LambertCoords;

        public static List<Stops> All = new List<Stops>();

        public Stops(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "stop_id", "" }, /*!< Identifies a location: stop/platform, station, entrance/exit, generic node or boarding area.
                REQUIRED for locations which are stops, stations or entrances/exits. Multiple routes may use the same stop. */
                { "stop_code", "" }, //!< Similar to location_id but short text or a number that riders can use to locate the stop at a stop, station or station entrance.
                { "stop_name", "" }, //!< Name of the location.
                { "tts_stop_name", "" }, /*!< Text-to-speech reading of location_name. When not specified, the text in location_name is used. Values in this field are considered equal (i.e. non-overridden)
                if they match (i.e. have the same value) when the text in location_name is synthesized into speech. */
                { "stop_desc", "" }, /*!< Description of the location that provides useful, quality information.
                Should NOT be the same as location_name. */
                { "stop_lat", "" }, //!< Latitude of the location.
                { "stop_lon", "" }, //!< Longitude of the location.
                { "zone_id", "" }, //!< Identifies the fare zone for a stop. REQUIRED if the agency operates a flex service.
                { "stop_url", "" }, //!< URL of a web page about the location.
                { "location_type", "" }, /*!< Location type.
                0 (or blank) - Stop (or Platform). A location where passengers board or disembark from a transit vehicle. Is called a platform when defined within a parent_station.
                1 - Station. A physical structure or area that contains one or more platform.
                2 - Entrance/Exit. A location where passengers can enter or exit a station from the street. The stop entry must also specify a parent_station value referencing the stop ID of the parent station for the entrance.
                3 - Generic Node. A location within a station, not matching any other location_type, that can be used to link together pathways define in pathways. 
                4 - Boarding Area. A specific location on a platform, where passengers can board and/or alight vehicles.  */
                { "parent_station", "" }, /*!< Defines hierarchy between the different locations defined in stops.txt. It contains the ID of the parent location, as followed:
                 - Stop/platform (location_type=0): the parent_station field contains the ID of a station.
                 - Station (location_type=1): this field must be empty.
                 - Entrance/exit (location_type=2) or generic node (location_type=3): the parent_station field contains the ID of a station (location_type=1)
                 - Boarding Area (location_type=4): the parent_station field contains ID of a platform.
                 */
                { "stop_timezone", "" }, /*!< Timezone of the location. If the location has a parent station, it inherits the parent station's timezone instead of applying its own. 
                If this location is a station or if it has no parent station, then this field will use its own timezone value as specified in agency.txt if not set.
                For stations or station entrances without set stop_timezone values, the timezone of its parent station is used. For platforms, boarding areas or generic nodes without set stop_timezone values, 
                the timezone of its parent stationis used. The times in stop_time.txt are interpreted using the stop_timezone for the specified stop_id in that file. For example, if a rider is onboard 
                a transit vehicle servicing stops in the US Eastern time zone and sees a StopTime scheduled to arrive at 8:17AM at a stop with stop_timezone set to America/Chicago, the rider should expect 
                to arrive at this stop at 8:17AM Central time. It is recommended that all stops needing a timezone value set explicitly should define it directly instead of via the parent_station for robustness. 
                If all stops in a station have the same timezone, then the stations stop_timezone field should be set. Where all stops have the same timezone, the timezone should be the same as the parent station, if a parent station exists. */
                { "wheelchair_boarding", "" },/*!< Indicates whether wheelchair boardings are possible from the location.
                0 or (empty) - No accessibility information for the stop.
                1 - Some vehicles at this stop can be boarded by a rider in a wheelchair.
                2 - Wheelchair boarding is not possible at this stop.
                When a location does not have a value, it inherits the wheelchair_boarding behavior from the parent_station, if specified in the parent.
                For parentless stops: 0 or empty - No accessibility information for the stop. 1 - Some vehicles at this stop can be boarded by a rider in a wheelchair. 2 - Wheelchair boarding is not possible at this stop.
                For child stops having only level_id specified without parent_station: 0 or empty - Stop will inherit its wheelchair_boarding value from the parent stop. 1 - there exists an accessible path between this stop and the parent stop for wheel chair boardings. 2 - there does not exists an accessible path between this stop and the parent stop for wheel chair boardings.
                For child stops having both level_id and parent_station specified: 0 or empty - Accessible path information between the stop and the parent station may be defined, but it is not defined here. Software consumers should fall back to the norm that is used for all their stops. 1 - there exists an accessible path between this stop and the parent station for wheel chair boardings. 2 - there does not exists an accessible path between this stop and the parent station for wheel chair boardings. */
                { "level_id", "" }, //!< Level of the location. Same principle as parent_station: several locations with location_type=0 can share the same level_id. Refers to level_id in levels.txt.
                { "platform_code", "" } //!< Platform identifier for a platform stop (a stop belonging to a station). This should be just the platform identifier (eg. "G" or "3"). Words like "platform" or "track" (or the feed's language-specific equivalent) should not be included.
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }

        /// <summary>
        /// Linear scan: the first stop with the id wins, and null is returned when none matches.
        /// </summary>
        public static Stops GetStop(string id)
        {
            Stops result = null;
            for (int a = 0; a < All.Count; a++)
            {
                if (All[a].Id == id)
                {
                    result = All[a];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Computes Lambert coordinates for every stop, one stop per frame. Progress goes from 0 to
        /// (n-1)/n.
        /// </summary>
        public static IEnumerator InitAllStops()
        {
            for (int i = 0; i < All.Count; i++)
            {
                All[i].InitStop();
                LoadingManager.SetSecondCompletion((float)(i) / (float)(All.Count));
                yield return null;
            }
        }

        private void InitStop()
        {
            // GPSCoords takes longitude first, then latitude.
            var p = new GPSCoords(LongitudeWGS, LatitudeWGS);
            LambertCoords = WGS84ToLambert93(p);
        }
    }

    /// <summary>
    /// Shapes provides information about itinerary. These files are rather large. Please keep in mind this consideration when designing consumers.
    /// The shapes.txt file describes how vehicles travel along their routes. Within trips.txt, each trip has an associated shape_id that refers to an entry in this file.
    /// </summary>
    public class Shapes : GTFSInfo
    {
        public static List<Shapes> All = new List<Shapes>();
        private static Dictionary<string, List<Shapes>> shapesById = new Dictionary<string, List<Shapes>>();

        public Shapes(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "shape_id", "" }, //!< Identifies a shape.
                { "shape_pt_lat", "" }, //!< Latitude of a shape point. Each record in shapes.txt represents a shape point used to define the shape.
                { "shape_pt_lon", "" }, //!< Longitude of a shape point.
                { "shape_pt_sequence", "" }, //!< Sequence in which the shape points connect to form the shape. Values must increase along the trip but do not need to be consecutive.
                { "shape_dist_traveled", "" } /*!< Actual distance traveled along the shape from the first shape point to the point specified in this record. Used by trip planners
                to show the correct portion of the shape on a map. Values must increase along with shape_pt_sequence; they canot be used to show reverse travel along a route.
                Distance units must be consistent with those used in stop_times.txt. */
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }

        public static Dictionary<string, List<GPSCoords>> GetTracks(string shapesId, bool convertToLambert = true)
        {
            return GetTracks(new List<string> { shapesId }, convertToLambert);
        }

        /// <summary>
        /// Only ids present in both the request and shapes.txt get an entry. An unknown id has no
        /// key in the result, and an id requested twice still gives one entry.
        /// </summary>
        public static Dictionary<string, List<GPSCoords>> GetTracks(List<string> shapesId, bool convertToLambert = true)
        {
            InitShapesById();
            Dictionary<string, List<GPSCoords>> resultTrack = new Dictionary<string, List<GPSCoords>>();

            foreach(string id in shapesById.Keys)
            {
                //Ignore not add shapes
                if (!shapesId.Contains(id))
                    continue;

                List<GPSCoords> trajectoire = new List<GPSCoords>();
                resultTrack.Add(id, new List<GPSCoords>());
                var associatedShapes = shapesById[id];
                // OrderBy is lazy, so a bad shape_pt_sequence throws inside ToList. The assignment
                // is then skipped and the points keep file order.
                try
                {
                    associatedShapes = associatedShapes.OrderBy(sh => int.Parse(sh.values["shape_pt_sequence"])).ToList();
                }
                catch
                {
                    Debug.LogError($"Error to order point of shapes {id}, the shape_pt_sequence may be null or not an integer");
                }

                for (int i = 0; i < associatedShapes.Count; i++)
                {
                    GPSCoords pos = new GPSCoords();
                    // A point whose latitude or longitude does not parse is logged and dropped,
                    // and the track simply goes on without it.
                    if (!float.TryParse(associatedShapes[i].values["shape_pt_lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.latitude) || !float.TryParse(associatedShapes[i].values["shape_pt_lon"], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.longitude))
                    {
                        Debug.LogError("error to convert in float : " + associatedShapes[i].values["shape_pt_lat"]);
                        Debug.LogError("error to convert in float : " + associatedShapes[i].values["shape_pt_lon"]);
                    }
                    else
                    {
                        if (convertToLambert)
                            pos = Conversion.WGS84ToLambert93(pos);
                        trajectoire.Add(pos);
                    }
                }

                for (int i = 0; i < trajectoire.Count; i++)
                {
                    resultTrack[id].Add(trajectoire[i]);
                }
            }

            return resultTrack;
        }



        /// <summary>
        /// The index is built on first use from whatever All holds at that moment; shapes parsed
        /// later are not added. If All is empty, the index stays empty and is tried again on the
        /// next call.
        /// </summary>
        private static void InitShapesById()
        {
            if (shapesById.Count != 0)
                return;

            for (int i = 0; i < All.Count; i++)
            {
                var id = All[i].values["shape_id"];
                if (!shapesById.ContainsKey(id))
                    shapesById.Add(id, new List<Shapes>());
                shapesById[id].Add(All[i]);
            }
        }
    }

    /// <summary>
    /// The file routes.txt is a REQUIRED file and must contain at least one record. A route is a group of trips that are displayed to riders as a single service.
    /// </summary>
    public class Routes : GTFSInfo
    {
        /// <summary>
        /// Values match the GTFS route_type codes; 8 to 10 have no member.
        /// </summary>
        public enum RouteType
        {
            LightRail = 0, //!< Tramway   
            Subway = 1, //!< Subway
            Rail = 2, //!< Rail   
            Bus = 3, //!< Bus
            Ferry = 4, //!< Ferry   
            CableTram = 5, //!< Cable Tram
            AerialLift = 6, //!< Aerial Lift
            Funicular = 7, //!< Funicular
            TrolleyBus = 11, //!< Trolleybus
            Monorail = 12 //!< Monorail
        }

        public static List<Routes> All = new List<Routes>();
        private static Dictionary<string, Routes> routeById = new Dictionary<string, Routes>();
        private bool noOutward = false;
        /// <summary>
        /// List of lines of lambert 93 for the outward
        /// </summary>
        public List<List<GPSCoords>> PointsLambert93_outward = new List<List<GPSCoords>>();
        /// <summary>
        /// List of lines of lambert 93 for the return
        /// </summary>
        public List<List<GPSCoords>> PointsLambert93_return = new List<List<GPSCoords>>();
        private Dictionary<int, List<Stops>> associated_stops = new Dictionary<int, List<Stops>>();

        public Routes(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "route_id", "" }, /*!< Identifies a route. There may be two routes with the same short name (AKA line number) or long name but I different IDs, making them distinct. REQUIRED */
                { "agency_id", "" }, //!< Agency for the specified route.
                { "route_short_name", "" }, //!< Short name of a route. Often a short, abstract identifier (e.g., "32", "100X", "Green") that riders use to identify a route
                { "route_long_name", "" }, //!< Full name of a route.
                { "route_desc", "" }, //!< Description of a route that provides useful, quality information.
                { "route_type", "" }, /*!< Indicates the type of transportation used on a route.
                    0 - Tram, Streetcar, Light rail. Any light rail or street level system within a metropolitan area.
                    1 - Subway, Metro. Any underground rail system within a metropolitan area.
                    2 - Rail. Used for intercity or long-distance travel.
                    3 - Bus. Used for short- and long-distance bus routes.
                    4 - Ferry. Used for short- and long-distance boat service.
                    5 - Cable tram. Used for street-level rail cars where the cable runs beneath the vehicle (e.g., cable car in San Francisco).
                    6 - Aerial lift, suspended cable car (e.g., gondola lift, aerial tramway). Cable transport where cabins, cars, gondolas or open chairs are suspended by means of one or more cables.
                    7 - Funicular. Any rail system designed for steep inclines.
                    11 - Trolleybus. Electric buse that draw power from overhead wires using poles.
                    12 - Monorail. Railway in which the track consists of a single rail or a beam.   */
                { "route_url", "" }, //!< URL of a web page about the particular route. Should be different from the agency_url.
                { "route_color", "" }, /*!< In systems that have colors assigned to routes, this defines a color that corresponds to a route. The color must be provided as a
                hexadecimal color notation (without the leading # character). If no color is specified, the default route color is white 'FFFFFF'. */
                { "route_text_color", "" }, /*!< Legible color to use for text drawn against a background of route_color. If no color is specified, the default text color is black '000000'.
                            Please note: In cases where route_color and route_text_color are specified, we recommend that consumers keep the values intact, provided sufficient contrast between the two colors,
                            or between the route_text_color and its background (otherwise, readability can suffer).*/
                { "route_sort_order", "" },/*!< Orders the routes in a way which is ideal for presentation to customers. Routes with smaller route_sort_order values should be displayed first. */
                { "continuous_pickup", "" }, /*!< Indicates whether a rider can board the transit vehicle anywhere along the vehicle's travel path
                0 - Continuous stopping pickup.
                1 or (empty) - No continuous stopping pickup.
                2 - Must phone agency.
                3 - Must coordinate with driver to arrange pickup.
                If specified, this field overrides continuous_pickup specified on stop_times.txt.  */
                { "continuous_drop_off", "" }, /*!< Indicates whether a rider can alight from the transit vehicle at any point along the vehicle's travel path as described by shapes.txt,
                from the first stop on the trip (or second stop if the trip has flexible service that starts at the first stop). 0 - Continuous stopping drop-off.
                1 or (empty) - No continuous stopping drop-off.
                2 - Must phone agency to arrange drop-off.
                If specified, this field overrides continuous_drop_off specified on stop_times.txt. */
                { "network_id", "" }, /*!< Identifies a group of routes. Multiple rows in routes.txt may have the same network_id. */
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            

            All.Add(this);
        }

        public string Id => values["route_id"];
        public string ShortName { get
            {
                if(!values.ContainsKey("route_short_name"))
                    return "";

                return values["route_short_name"];
            }
        }
        public string LongName
        {
            get
            {
                if (!values.ContainsKey("route_long_name"))
                    return "";

                return values["route_long_name"];
            }
        }
        public string Desc
        {
            get
            {
                if (!values.ContainsKey("route_desc"))
                    return "";

                return values["route_desc"];
            }
        }
        /// <summary>
        /// Throws when route_type is empty, or is neither a number nor a member name. A number with
        /// no named member, such as 700, still converts.
        /// </summary>
        public RouteType Type => (RouteType)System.Enum.Parse(typeof(RouteType), values["route_type"]);
        public string HexaColor
        {
            get
            {
                if (!values.ContainsKey("route_color"))
                    return "";

                return values["route_color"];
            }
        }
        public Color Color
        {
            get
            {
                Color col;
                // An empty route_color gives white here, and an empty route_text_color gives black
                // below.
                ColorUtility.TryParseHtmlString("#" + (values["route_color"] == "" ? "FFFFFF" : values["route_color"]), out col);
                return col;
            }
        }
        public string HexaTextColor
        {
            get
            {
                if (!values.ContainsKey("route_text_color"))
                    return "";

                return values["route_text_color"];
            }
        }
        public Color TextColor
        {
            get
            {
                Color col;
                ColorUtility.TryParseHtmlString("#" + (values["route_text_color"] == "" ? "000000" : values["route_text_color"]), out col);
                return col;
            }
        }

        /// <summary>
        /// Gets the route sort order, -1 if none
        /// </summary>
        public int RouteOrder
        {
            get
            {
                int val;
                if (int.TryParse(values["route_sort_order"], out val))
                    return val;

                return -1;
            }
        }

        public static Routes GetRoute(string id)
        {
            Routes result = null;
            for (int a = 0; a < All.Count; a++)
            {
                if (All[a].values["route_id"] == id)
                {
                    result = All[a];
                    break;
                }
            }
            return result;
        }

        public static IEnumerator InitAllRoutes()
        {
            // Routes without a usable route_sort_order get -1 and come first. OrderBy is stable,
            // so ties keep file order.
            var sortedAll = All.OrderBy(route => route.RouteOrder).ToList(); 
            for (int i = 0; i < sortedAll.Count; i++)
            {
                sortedAll[i].InitRoute();

                // Yields on the first route and every tenth after it: i = 0, 10, 20...
                if(i % 10 == 0)
                    yield return null;

                routeById[sortedAll[i].Id] = sortedAll[i];
                // Fills the direction 0 stop cache now, which needs the index built by
                // StopTimes.InitAllStopTimes.
                sortedAll[i].GetStops();
            }
        }

        /// <summary>
        /// Stops are computed once per direction and cached; a list that comes out empty is
        /// computed again on each call. They follow trip order, then stop_times file order within
        /// each trip, and each stop id is kept only at its first appearance, so they are not sorted
        /// by stop_sequence. A direction InitRoute never created, including anything but 0 and 1,
        /// gives a new empty list.
        /// </summary>
        public List<Stops> GetStops(int direction = 0)
        {
            // InitRoute moved the return shapes into the outward list for such a route, so its
            // outward stops must come from direction 1 trips too.
            if (noOutward && direction == 0)
            {
                direction = 1;
            }

            if(!associated_stops.ContainsKey(direction))
            {
                return new List<Stops>();
            }

            if (associated_stops[direction].Count == 0)
            {
                List<Trips> lTrips = GetAssociatedTrips();
                List<string> stopAdded = new List<string>();
                for (int i = 0; i < lTrips.Count; i++)
                {
                    if (lTrips[i].DirectionId == direction)
                    {
                        var stopTimes = StopTimes.GetTimes(lTrips[i]);
                        for (int a = 0; a < stopTimes.Count; a++)
                        {
                            var lStp = Stops.GetStop(stopTimes[a].StopId);

                            if(lStp != null && !stopAdded.Contains(stopTimes[a].StopId))
                            {
                                stopAdded.Add(stopTimes[a].StopId);
                                associated_stops[direction].Add(lStp);
                            }
                            else if(lStp == null)
                                Debug.LogWarning("no stop with id : " + stopTimes[a].StopId);
                        }
                        if (stopTimes.Count == 0)
                            Debug.Log("no stops for trips : " + lTrips[i].Id);
                    }
                }
            }

            // Returns the cached list itself; a caller that changes it changes the route's stops.
            return associated_stops[direction];
        }

        /// <summary>
        /// Must run before GetStops, since it creates the per-direction entries GetStops looks up.
        /// </summary>
        private void InitRoute()
        {
            List<Trips> lTrips = GetAssociatedTrips();

            for (int i = 0; i < lTrips.Count; i++)
            {
                var lPoints = Shapes.GetTracks(lTrips[i].ShapeId);

                // A trip with an empty or non-numeric direction_id counts as direction 0; see
                // Trips.DirectionId.
                if (lTrips[i].DirectionId == 0)
                {
                    if (!associated_stops.ContainsKey(0))
                        associated_stops.Add(0, new List<Stops>());

                    foreach (var item in lPoints.Keys)
                        PointsLambert93_outward.Add(lPoints[item]);
                }
                else if (lTrips[i].DirectionId == 1)
                {
                    if (!associated_stops.ContainsKey(1))
                        associated_stops.Add(1, new List<Stops>());

                    foreach (var item in lPoints.Keys)
                        PointsLambert93_return.Add(lPoints[item]);
                }
                else
                {
                    Debug.LogWarning("direction not managed : " + lTrips[i].DirectionId);
                }
            }

            // When no outward shape was found, the return shapes become the outward ones and the
            // return list is emptied. CreateLineNode then builds a single line, and noOutward
            // makes GetStops follow the same swap.
            if (PointsLambert93_outward.Count == 0)
            {
                PointsLambert93_outward = new List<List<GPSCoords>>(PointsLambert93_return);
                PointsLambert93_return.Clear();
                noOutward = true;
            }
        }

        public List<Trips> GetAssociatedTrips()
        {
            List<Trips> result = new List<Trips>();
            for (int i = 0; i < Trips.All.Count; i++)
            {
                if (Trips.All[i].RouteId == Id)
                {
                    result.Add(Trips.All[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps only trips whose service runs today, by local date.
        /// </summary>
        public List<StopTimes> GetStopTimes(Stops stop)
        {
            List<StopTimes> result = new List<StopTimes>();
            List<Trips> lTrips = GetAssociatedTrips();

            var lToday = System.DateTime.Now.Date;

            for (int i = 0; i < lTrips.Count; i++)
            {
                bool lAvailability = false;
                var lCalendar = Calendar.GetService(lTrips[i].ServiceId);
                // A service found in neither calendar file is not available.
                if (lCalendar != null)
                {
                    // Both ends of the range count, since end_date is included.
                    lAvailability = (lCalendar.StartTime <= lToday && lToday <= lCalendar.EndTime && lCalendar.IsAvailable(lToday.DayOfWeek));
                }

                // A calendar_dates row for today overrides the weekly calendar either way. Type 1
                // makes the service run; any other type, such as 2, stops it, even when
                // calendar.txt would run it. An empty exception_type throws.
                var lCalendarDate = CalendarDates.GetService(lTrips[i].ServiceId);
                if (lCalendarDate != null)
                {
                    lAvailability = (lCalendarDate.ExceptionType == 1);
                }
                
                if (lAvailability)
                {
                    var lTimes = StopTimes.GetTimes(lTrips[i], stop);

                    for (int a = 0; a < lTimes.Count; a++)
                    {
                        if (lTimes[a].StopId == stop.Id)
                        {
                            result.Add(lTimes[a]);
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Trips for each route. A trip is a sequence of two or more stops that occurs at specific time.
    /// </summary>
    public class Trips : GTFSInfo
    {
        public static List<Trips> All = new List<Trips>();

        public Trips(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "route_id", "" }, //!< Identifies a route.
                { "service_id", "" }, //!< Identifies a set of dates when service is available for one or more routes.
                { "trip_id", "" }, //!< Identifies a trip.
                { "trip_headsign", "" }, //!< Text that appears on signage identifying the trip's destination to riders. Used to distinguish between different
                                                // patterns of service in the same route. If the headsign changes during a trip, values for trip_headsign may be overridden by defining values in stop_times.stop_headsign for specific stop_sequence rows.
                { "trip_short_name", "" }, //!< Public facing text used to identify the trip to riders, for instance, to identify train numbers for commuter rail trips.
                                                // If riders do not commonly rely on trip names, leave this field empty. A trip_short_name value, if provided,
                                                // should uniquely identify a trip within a service day; it should not be used for destination names or limited/express designations.
                { "direction_id", "" }, //!< Indicates the direction of travel for a trip. Allows riders to identify the direction of travel without examining detailed itinerary
                                                // stop-by-stop information published in the stops.txt file.
                                                /*  0 - Travel in one direction (e.g. outbound travel).
                                                    1 - Travel in the opposite direction (e.g. inbound travel). */
                { "block_id", "" }, //!< Identifies the block to which the trip belongs. A block consists of two or more sequential trips made using the same vehicle, where a
                                                // passenger can transfer from one trip to the next just by staying in the vehicle. The block_id must be referenced by two or more trips in trips.txt.
                { "shape_id", "" }, //!< Identifies a geospatial shape describing the vehicle travel path for a trip.
                { "wheelchair_accessible", "" }, //!< Indicates wheelchair accessibility. 
                    /* 0 or (empty) - No accessibility information for the trip.
                    1 - At least one rider in a wheelchair can be accommodated on this trip.
                    2 - No riders in wheelchairs can be accommodated in this trip. */
                { "bikes_allowed", "" } //!< Indicates whether bikes are allowed.
                    /* 0 or (empty) - No bike information for the trip.
                    1 - At least one bike can be accommodated on this trip.
                    2 - No bikes can be accommodated on this trip. */
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }

        public string RouteId => values["route_id"];
        public string ServiceId => values["service_id"];
        public string Id => values["trip_id"];
        public string Headsign => values["trip_headsign"];
        public string ShortName => values["trip_short_name"];
        /// <summary>
        /// An empty or non-numeric direction_id gives 0.
        /// </summary>
        public int DirectionId => int.TryParse(values["direction_id"], out int lDirection) ? lDirection : 0;
        public string BlockId => values["block_id"];
        public string ShapeId => values["shape_id"];
        /// <summary>
        /// Only "1" counts as true; 0, 2 and empty all give false.
        /// </summary>
        public bool WheelChairAccesible => values["wheelchair_accessible"] == "1";
        public bool BikeAllowed => values["bikes_allowed"] == "1";
    }

    /// <summary>
    /// Times that a vehicle arrives at and departs from individual stops for each trip.
    /// </summary>
    public class StopTimes : GTFSInfo
    {
        public static List<StopTimes> All = new List<StopTimes>();
        private static Dictionary<string, List<StopTimes>> AllStopTimesByTrip = new Dictionary<string, List<StopTimes>>();
        private static Dictionary<string, List<StopTimes>> AllStopTimesByTrip_Stop = new Dictionary<string, List<StopTimes>>();

        public StopTimes(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "trip_id", "" }, //!< Identifies a trip.
                { "arrival_time", "" }, /*!< Arrival time at a specific stop for a specific trip on a route. 
                                        If there are not separate times for arrival and departure at a stop, enter the same value for arrival_time and departure_time.
                                        For times occurring after midnight on the service day, enter the time as a value greater than 24:00:00 in HH:MM:SS local time for the day on which the trip schedule begins. If exact arrival times are not specified, estimated or interpolated times can be provided in the timepoint field. Provide an arrival time for the first stop on the trip, even if the service has a flexible stop pattern to start
                                        defined by the location_group.txt, because GTFS-static requires a scheduled stop_time for transit vehicles on every trip. 
                Example: 14:30:00 for 2:30PM or 25:35:00 for 1:35AM on the next day. */
                { "departure_time", "" }, //!< Departure time from a specific stop for a specific trip on a route.
                { "stop_id", "" }, //!< Identifies the serviced stop. All stops serviced during a trip must have a record in stop_times.txt. 
                                    //!< Referenced locations must be stops/platforms, i.e. their stops.location_type value must be 0 or empty. 
                { "stop_sequence", "" }, /*!< Order of stops, location groups, or flex service areas for a particular trip. The values must increase along the trip but do not need to be
                                        consecutive. Example: If the first location on the trip has stop_sequence=1, the second location on the trip could have stop_sequence=23, the third location could have stop_sequence=40, and so on. */
                { "stop_headsign", "" }, /*!< Text that appears on signage identifying the trip's destination to riders. This field overrides the default trips.trip_headsign when the headsign changes between stops.
                                        If the headsign is displayed for an entire trip, use trips.trip_headsign instead.
                A stop_headsign value specified for one stop_time does not apply to subsequent stop_times.stop_sequence values */
                { "pickup_type", "" }, /*!< Indicates pickup method. Valid options are:
                                        0 or (empty) - Regularly scheduled pickup.
                                        1 - No pickup available.
                                        2 - Must phone agency to arrange pickup.
                                        3 - Must coordinate with driver to arrange pickup.
                                        Conditionally Forbidden:
                                        In GTFS-flex, pickup_type=0 is Forbidden for stop_times.txt rows with a defined location_group_id and location_id.
                                        In GTFS-flex, pickup_type=0 is Forbidden for stop_times.txt rows where a defined location_group_id is referenced and where an arrival time is defined.
                                        In GTFS-flex, pickup_type=0 is Forbidden for stop_times.txt rows where a defined location_group_id is referenced by the next row ordered by stop_sequence.
                                        In GTFS-flex, pickup_type=0 is Required for stop_times.txt rows where a defined location_group_id is referenced and where  the pickup_booking_id is not defined. */
                { "drop_off_type", "" }, /*!< Indicates drop off method. Valid options are:
                                        0 or (empty) - Regularly scheduled drop off.
                                        1 - No drop off available.
                                        2 - Must phone agency to arrange drop off.
                                        3 - Must coordinate with driver to arrange drop off.
                                        Conditionally Forbidden:
                                        In GTFS-flex, drop_off_type=0 is Forbidden for stop_times.txt rows with a defined location_group_id and location_id.
                                        In GTFS-flex, drop_off_type=0 is Forbidden for stop_times.txt rows where a defined location_group_id is referenced by the previous row ordered by stop_sequence.
                                        In GTFS-flex, drop_off_type=0 is Forbidden for stop_times.txt rows where a defined location_group_id is referenced and where an departure time is defined.
                                        In GTFS-flex, drop_off_type=0 is Required for stop_times.txt rows where a defined location_group_id is referenced and where no pickup_booking_id is defined. */
                { "continuous_pickup", "" }, /*!< Indicates that the rider can board the transit vehicle at any point along the vehicle's travel path as described by shapes.txt,
                                            from this stop_time to the next stop_time in the trip's stop_sequence. When the parent route.txt value of continuous_pickup is specified and 
                                            different than this value then this value overrides route.txt's continuous_pickup for this stop. Valid options are:
                                            0 - Continuous stopping pickup.
                                            1 or (empty) - No continuous stopping pickup.
                                            2 - Must phone agency to arrange continuous stopping pickup.
                                            3 - Must coordinate with driver to arrange continuous stopping pickup.  */
                { "continuous_drop_off", "" }, /*!< Indicates that the rider can alight from the transit vehicle at any point along the vehicle's travel path as described by shapes.txt,
                                            from this stop_time to the next stop_time in the trip's stop_sequence. This overrides route.txt's continuous_drop_off parent when this value overrides route.txt's continuous_drop_off per stop.
                                            If defined, this field overrides continuous_drop_off defined in routes.txt. Valid options are:
                                            0 - Continuous stopping drop off.
                                            1 or (empty) - No continuous stopping drop off.
                                            2 - Must phone agency to arrange continuous stopping drop off.
                                            3 - Must coordinate with driver to arrange continuous stopping drop off. */
                { "shape_dist_traveled", "" }, /*!< Actual distance traveled along the associated shape, from the first stop to the stop specified in this record. This field specifies how much of the shape to draw between any two stops.
                                            Example: stops A, B and C are located respectively at 100m, 450m and 800m from first stop in shapes.txt file. Then shape_dist_traveled is:
                                                for the stop sequence A,B,C, values should be: 0, 350, 700 for the stop sequence C,B,A, values should be: 0, 350, 700. */
                { "timepoint", "" } /*!< Indicates if arrival and departure times for a stop are strictly adhered to by the vehicle or if they are instead approximate and/or interpolated times.
                                            If this field is not provided, the GTFS producer may choose to provide explicit timepoint designations through its own data management system.
                                            Valid options are:
                                            0 - Times are considered approximate.
                                            1 - Times are considered exact. */
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }

        public string TripId => values["trip_id"];
        public string StopId => values["stop_id"];
        /// <summary>
        /// Throws on an empty or non-numeric stop_sequence.
        /// </summary>
        public int StopSequence => int.Parse(values["stop_sequence"]);

        /// <summary>
        /// Only the time of day is kept. The parsed value carries the current date, and hours of 24
        /// or more wrap, so "25:35:00" gives 01:35. An empty or malformed arrival_time, which GTFS
        /// allows for stops between timepoints, is logged and gives null.
        /// </summary>
        public System.DateTime? Arrival
        {
            get
            {
                System.DateTime? result = null;
                try
                {
                    var val = values["arrival_time"];
                    // After midnight the service day goes on: 24:10:00, 25:35:00... are 00:10:00, 01:35:00
                    val = (int.Parse(val.Substring(0, val.IndexOf(':'))) % 24) + val.Substring(val.IndexOf(':'));
                    // "H" accepts one or two hour digits, and after the wrap every hour is 0 to
                    // 23; minutes and seconds need two digits.
                    result = System.DateTime.ParseExact(val, "H:mm:ss", CultureInfo.InvariantCulture);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(values["arrival_time"] + "can't be parse as 'HH:mm:ss' DateTime : " + e);
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a list of StopsTimes by stop and trip
        /// </summary>
        public static List<StopTimes> GetTimes(Trips trip, Stops stop)
        {
            string lTripStopId = trip.Id + "_" + stop.Id;

            if (AllStopTimesByTrip_Stop.ContainsKey(lTripStopId))
                return AllStopTimesByTrip_Stop[lTripStopId];

            return new List<StopTimes>();
        }

        /// <summary>
        /// Get the list of StopTimes by trip
        /// </summary>
        /// <param name="trip"></param>
        /// <returns></returns>
        public static List<StopTimes> GetTimes(Trips trip)
        {
            if (AllStopTimesByTrip.ContainsKey(trip.Id))
                return AllStopTimesByTrip[trip.Id];

            return new List<StopTimes>();
        }

        /// <summary>
        /// Must run once, after stop_times.txt has been parsed. It appends to the indexes, so a
        /// second run lists every stop time twice, and rows parsed later are not indexed.
        /// </summary>
        public static IEnumerator InitAllStopTimes()
        {
            for (int i = 0; i < All.Count; i++)
            {
                var tripId = All[i].TripId;
                var stopId = All[i].StopId;
                var tripStopId = tripId + "_" + stopId;

                if (!AllStopTimesByTrip_Stop.ContainsKey(tripStopId))
                    AllStopTimesByTrip_Stop.Add(tripStopId, new List<StopTimes>());

                if (!AllStopTimesByTrip.ContainsKey(tripId))
                    AllStopTimesByTrip.Add(tripId, new List<StopTimes>());

                AllStopTimesByTrip_Stop[tripStopId].Add(All[i]);
                AllStopTimesByTrip[tripId].Add(All[i]);

                LoadingManager.SetSecondCompletion((float)(i) / (float)(All.Count));
                // Yields on every hundredth row to keep frames going.
                if(i % 100 == 0)
                    yield return null;
            }
        }
    }

    /// <summary>
    /// This table shows dates for service exceptions for certain routes. This table is OPTIONAL for GTFS datasets.
    /// </summary>
    public class CalendarDates : GTFSInfo
    {
        public static List<CalendarDates> All = new List<CalendarDates>();

        public CalendarDates(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "service_id", "" }, //!< Identifies a set of dates when a service exception occurs for one or more routes.
                { "date", "" }, //!< Identifies the date when the service exception should occur. See the values for calendar.txt.
                { "exception_type", "" }
                // Indicates whether service is available on the date specified in the date field.
                // 1 - Service has been added for the specified date.
                // 2 - Service has been removed for the specified date.
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }

        public string ServiceId => values["service_id"];
        public System.DateTime Date => System.DateTime.ParseExact(values["date"], "yyyyMMdd", CultureInfo.InvariantCulture);
        public int ExceptionType => int.Parse(values["exception_type"]);

        /// <summary>
        /// Returns the last row with this service id whose date is today's local date, or null. A
        /// date not in yyyyMMdd form throws.
        /// </summary>
        public static CalendarDates GetService(string id)
        {
            CalendarDates result = null;
            for (int a = 0; a < All.Count; a++)
            {
                if (All[a].ServiceId == id && All[a].Date == System.DateTime.Today)
                {
                    result = All[a];
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The dates of service for one or more routes. If independent exceptions are required for certain routes, please see calendar_dates.txt file.
    /// </summary>
    public class Calendar : GTFSInfo
    {
        public static List<Calendar> All = new List<Calendar>();

        public Calendar(string descriptionLine, string valuesLine) : base(descriptionLine, valuesLine)
        {
            values = new Dictionary<string, string>
            {
                { "service_id", "" }, //!< Identifies a set of dates when service is available for one or more routes.
                { "monday", "" }, //!< Indicates whether the service operates on all Mondays in the specified range. 1 == true ; 0 == false
                { "tuesday", "" }, //!< Indicates whether the service operates on all Tuesday in the specified range. 1 == true ; 0 == false
                { "wednesday", "" }, //!< Indicates whether the service operates on all Wednesday in the specified range. 1 == true ; 0 == false
                { "thursday", "" }, //!< Indicates whether the service operates on all Thursday in the specified range. 1 == true ; 0 == false
                { "friday", "" }, //!< Indicates whether the service operates on all Friday in the specified range. 1 == true ; 0 == false
                { "saturday", "" }, //!< Indicates whether the service operates on all Saturday in the specified range. 1 == true ; 0 == false
                { "sunday", "" }, //!< Indicates whether the service operates on all Sunday in the specified range. 1 == true ; 0 == false
                { "start_date", "" }, //!< Start service day for the service interval.
                { "end_date", "" } //!< End service day for the service interval. This service day is included in the interval.
            };

            InitializeFromFile(descriptionLine, valuesLine, ref values);

            All.Add(this);
        }

        public string Id => values["service_id"];
        public System.DateTime StartTime => System.DateTime.ParseExact(values["start_date"], "yyyyMMdd", CultureInfo.InvariantCulture);
        public System.DateTime EndTime => System.DateTime.ParseExact(values["end_date"], "yyyyMMdd", CultureInfo.InvariantCulture);

        /// <summary>
        /// Only "1" counts as running on that day.
        /// </summary>
        public bool IsAvailable(System.DayOfWeek day)
        {
            switch (day)
            {
                case System.DayOfWeek.Monday:
                    return values["monday"] == "1";
                case System.DayOfWeek.Tuesday:
                    return values["tuesday"] == "1";
                case System.DayOfWeek.Wednesday:
                    return values["wednesday"] == "1";
                case System.DayOfWeek.Thursday:
                    return values["thursday"] == "1";
                case System.DayOfWeek.Friday:
                    return values["friday"] == "1";
                case System.DayOfWeek.Saturday:
                    return values["saturday"] == "1";
                case System.DayOfWeek.Sunday:
                    return values["sunday"] == "1";
                default:
                    return false;
            }
        }

        /// <summary>
        /// When a service id repeats, the last row wins; null when none matches.
        /// </summary>
        public static Calendar GetService(string id)
        {
            Calendar result = null;
            for (int a = 0; a < All.Count; a++)
            {
                if (All[a].Id == id)
                {
                    result = All[a];
                }
            }
            return result;
        }
    }
    #endregion

    #region IModules

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        Debug.Log("Setup GTFS");
        pNode = pNode ?? new List<DataNode>();
        List<DataNode> GTFSNode = new List<DataNode>();
        // Every feed adds to the same static All lists, so routes from all nodes are merged and
        // any node's routes_id can name a route from another feed. Nothing here clears those
        // lists, so a second Setup call adds to the data already loaded.
        for (int i = 0; i < pNode.Count; i++)
        {
            // SimpleJSON returns a placeholder for a missing key that compares equal to null.
            // Nodes without a "gtfs" entry, or with an empty url, are therefore skipped without
            // throwing.
            if (pNode[i].ModulesNode["gtfs"] != null && !string.IsNullOrEmpty(pNode[i].ModulesNode["gtfs"]["url"]))
            {
                GTFSNode.Add(pNode[i]);
                yield return DownloadGTFS(pNode[i].ModulesNode["gtfs"]["url"], pNode[i].Name);
            }
        }

        // When no node has a GTFS url, nothing else runs, including the style file.
        if (GTFSNode.Count == 0)
            yield break;

        // Order matters. All feeds are downloaded and parsed first, then stops get their Lambert
        // coordinates, then the stop time index is built. Only then are routes initialised,
        // because InitAllRoutes fills each route's stop list from that index.
        Debug.Log("init all Stops");
        yield return Stops.InitAllStops();

        Debug.Log("init all StopsTimes");
        yield return StopTimes.InitAllStopTimes();

        Debug.Log("init all routes");
        yield return Routes.InitAllRoutes();

        List<string> fileToLoad = new List<string>();
        string jsonFilepath = "";

        Debug.Log("create json");

        for (int i = 0; i < GTFSNode.Count; i++)
        {
            var lNode = GTFSNode[i];
            var ids = lNode.ModulesNode["gtfs"]?["routes_id"];

            // A missing routes_id gives a placeholder whose Count is 0, so that node writes no
            // file.
            if (ids.Count > 0)
            {
                //root node
                JSONNode lastMenu;
                JSONNode root = UtilsModule.CreateParentStructure(lNode, out lastMenu);
                // Characters invalid in file names are removed from the node name. For example,
                // "Lyon/Bus" with language "fr" gives created_LyonBus_fr.json.
                jsonFilepath = Path.Combine(MediaManager.GetInstance().MediaFolder, "created_"+ string.Concat(lNode.Name.Split(Path.GetInvalidFileNameChars())) + "_" + pLanguage + ".json");
                for (int lRouteIndex = 0; lRouteIndex < ids.Count; lRouteIndex++)
                {
                    yield return CreateLineNode(ids[lRouteIndex], lastMenu["menu"], lNode.ModulesNode["gtfs"]["lineBhv"], false);
                }

                File.WriteAllText(jsonFilepath, root.ToString(), Encoding.UTF8);

                fileToLoad.Add(jsonFilepath);
            }
        }

        //Manage Styles
        stylesNodes.RemoveAll(s => s == null);
        jsonFilepath = Path.Combine(MediaManager.GetInstance().MediaFolder, "createdStyles_GTFS_" + pLanguage + ".json");
        if (stylesNodes.Count > 0)
        {
            JSONNode root = new SimpleJSON.JSONArray();
            for (int i = 0; i < stylesNodes.Count; i++)
            {
                root.Add(stylesNodes[i]);
            }

            File.WriteAllText(jsonFilepath, root.ToString(), Encoding.UTF8);
        }

        // When this run created no style, a file left at this path by an earlier run is still
        // loaded if present.
        Debug.Log("Load style : " + jsonFilepath);
        if (File.Exists(jsonFilepath))
            Style.LoadStyleFromModule(jsonFilepath);

        // Module data files are loaded after the styles file.
        for (int i = 0; i < fileToLoad.Count; i++)
        {
            yield return DataManager.GetInstance().LoadFileFromModule(fileToLoad[i], pLanguage);
        }

        Debug.Log("Fin setup GTFS");
    }

    private IEnumerator CreateLineNode(string routeId, JSONNode father, JSONNode lineBhv, bool isReturn = false)
    {
        Routes lRoute = Routes.GetRoute(routeId);

        if (lRoute == null)
            yield break;

        JSONNode result = new JSONObject();

        //General params
        result["id"] = routeId + (isReturn ? "_return" : "");
        result["name"] = lRoute.LongName;

        //Behaviour params
        result["behaviour"] = new JSONObject();
        result["behaviour"]["main"] = lineBhv["main"];
        result["behaviour"]["menu_item"] = lineBhv["menu_item"];
        result["behaviour"]["breadcrumb"] = lineBhv["breadcrumb"];
        result["behaviour"]["style"] = routeId;

        result["menu"] = new JSONArray();

        //Create Style
        if (!isReturn)
            stylesNodes.Add(CreateGTFSStyle(routeId, lRoute));

        List<List<GPSCoords>> trajectory = lRoute.PointsLambert93_outward;
        if (isReturn)
            trajectory = lRoute.PointsLambert93_return;

        //Load trajectory
        if (trajectory.Count > 0)
        {
            JSONNode lineNode = new JSONObject();

            lineNode["type"] = "MultiLineString";
            lineNode["coordinates"] = new JSONArray();

            for (int i = 0; i < trajectory.Count; i++)
            {
                JSONArray lListeCo = new JSONArray();
                for (int j = 0; j < trajectory[i].Count; j++)
                {
                    JSONArray lCo = new JSONArray();
                    // Casting to int drops the fractional part of the Lambert 93 values, which are
                    // in metres; for example, 652345.8 becomes 652345. The longitude field is
                    // written first, then latitude.
                    lCo.Add((int)(trajectory[i][j].longitude));
                    lCo.Add((int)(trajectory[i][j].latitude));
                    lListeCo.Add(lCo);
                }
                lineNode["coordinates"].Add(lListeCo);
            }

            result["behaviour"]["world"] = new JSONObject();
            result["behaviour"]["world"]["geometry"] = lineNode;

            //Load stops
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            yield return CreateStopPoints(lRoute, result, isReturn);
            stopwatch.Stop();

            Debug.Log("CreateStopPoints : " + stopwatch.ElapsedMilliseconds);

            result["content"] = new JSONObject();
            result["content"]["sName"] = lRoute.ShortName;
            result["content"]["color"] = lRoute.HexaColor;
            result["content"]["textColor"] = lRoute.HexaTextColor;

            // The return line is nested in the outward node's menu. It is built only when the
            // outward trajectory is non-empty.
            if (!isReturn && lRoute.PointsLambert93_return.Count > 0)
            {
                yield return CreateLineNode(routeId, result["menu"], lineBhv, true);
            }
        }

        father.Add(result);
    }

    private IEnumerator CreateStopPoints(Routes pRoute, JSONNode result, bool isReturn = false)
    {
        // Direction 1 for the return line. GetStops maps direction 0 to 1 for a route whose only
        // trips were returns.
        var lStops = pRoute.GetStops(isReturn ? 1 : 0);
        for (int i = 0; i < lStops.Count; i++)
        {
            var pointCoord = lStops[i].LambertCoords;

            JSONNode point = new JSONObject();
            // Joins the line id and the stop id, so the same stop on the return line gets a
            // different id, such as "A12_return-S3".
            point["id"] = result["id"] + "-" + lStops[i].Id;
            point["name"] = lStops[i].Name;
            point["behaviour"] = new JSONObject();
            point["behaviour"]["main"] = "WelvavioStopPointPopup";
            point["behaviour"]["menu_item"] = "NoMenuItem";
            // Removes the suffix so stops on the return line use the outward route's style.
            point["behaviour"]["style"] = result["id"].Value.Replace("_return", "");
            point["behaviour"]["world"] = new JSONObject();
            JSONNode pointNode = point["behaviour"]["world"]["geometry"] = new JSONObject();
            pointNode["type"] = "Point";
            pointNode["coordinates"] = new JSONArray();
            pointNode["coordinates"].Add((int)(pointCoord.longitude));
            pointNode["coordinates"].Add((int)(pointCoord.latitude));

            //Load times
            point["times"] = CreateTimetables(lStops[i], pRoute);

            result["menu"].Add(point);
            yield return null;
        }
    }

    /// <summary>
    /// Groups today's arrival times at the stop by hour. For example, 08:15, 08:05, 08:15 and 09:00
    /// give [{hour 8, minutes [5, 15]}, {hour 9, minutes [0]}]. Stop times with no arrival are left
    /// out. SortedDictionary keeps hours ascending, so a wrapped time after midnight such as hour 1
    /// comes before morning hours.
    /// </summary>
    private JSONArray CreateTimetables(Stops stop, Routes route)
    {
        var lTimes = route.GetStopTimes(stop);
        JSONArray timesNode = new JSONArray();

        var times = new SortedDictionary<int, List<int>>();

        //For each times for this stop
        for (int i = 0; i < lTimes.Count; i++)
        {
            if (lTimes[i].Arrival != null)
            {
                int hour = lTimes[i].Arrival.Value.Hour;
                int min = lTimes[i].Arrival.Value.Minute;
                if (!times.ContainsKey(hour))
                {
                    times.Add(hour, new List<int>());
                }
                times[hour].Add(min);
            }
        }

        foreach (var hour in times.Keys)
        {
            JSONNode lHourNode = new JSONObject();
            lHourNode["hour"] = hour;
            lHourNode["minutes"] = new JSONArray();
            // Minutes repeated by trips arriving at the same time are listed once.
            var orderMin = times[hour].Distinct().OrderBy(i => i).ToList();
            for (int i = 0; i < orderMin.Count; i++)
            {
                lHourNode["minutes"].Add(orderMin[i]);
            }
            timesNode.Add(lHourNode);
        }

        return timesNode;
    }

    private JSONNode CreateGTFSStyle(string styleName, Routes route)
    {
        var lStyle = new JSONObject() { ["ref"] = styleName };

        var lColor = route.Color;

        //Create Brand color
        string lColorStr = "(" + ((int)(lColor.r * 255f)).ToString();
        lColorStr += "," + ((int)(lColor.g * 255f)).ToString();
        lColorStr += "," + ((int)(lColor.b * 255f)).ToString() + ")";

        lStyle["WelvavioBreadcrumbStyle_color"] = lColorStr;
        lStyle["WelvavioMenuItem_color"] = lColorStr;

        lStyle["WelvavioFicheItem_mainColor"] = lColorStr;

        lStyle["WelvavioFicheTransport_color"] = lColorStr;

        lStyle["WelvavioStopPointPopup_Color"] = lColorStr;

        //MapWorld colors
        lStyle["Track_mainColor"] = lColorStr;
        lStyle["Zone_mainColor"] = lColorStr;

        // Invalid file name characters are removed from the route id, as for the JSON files.
        var lStopPointName = "created_" + string.Concat(styleName.Split(Path.GetInvalidFileNameChars())) + ".png";
        UtilsModule.CreatePinTextureForStopPoint(route.Color, lStopPointName, true);

        //Create stop icons
        lStyle["Point_size"] = "(120,120)";
        lStyle["Point_poi"] = lStopPointName;
        lStyle["Point_poi_selected"] = lStopPointName;

        return lStyle;
    }

    IEnumerator DownloadGTFS(string url, string nodeName)
    {
        Debug.Log("Download gtfs : " + url);
        // The folder is created even when the url is empty.
        var GTFS_folder = Path.Combine(MediaManager.GetInstance().MediaFolder, nodeName + "_GTFS");
        if (!Directory.Exists(GTFS_folder))
        {
            Directory.CreateDirectory(GTFS_folder);
        }

        if (string.IsNullOrEmpty(url))
            yield break;

        var lPath = Path.Combine(MediaManager.GetInstance().MediaFolder, nodeName + "_GTFS.zip");
        var lrequest = new UnityWebRequest(url);
        lrequest.downloadHandler = new DownloadHandlerFile(lPath);
        yield return lrequest.SendWebRequest();
        // The result is read before Dispose.
        bool lFailed = lrequest.result != UnityWebRequest.Result.Success;
        lrequest.Dispose();

        // A failed download still goes on when a file exists at the zip path, so a zip kept from
        // an earlier run is used instead.
        if (lFailed && !File.Exists(lPath))
            yield break;

        // An extraction error is only logged; LoadFiles then parses whatever the folder already
        // holds.
        try
        {
            Unzip(lPath, GTFS_folder);
        }
        catch(System.Exception e)
        {
            Debug.Log("Erreur au dézippage du gtfs : " + e);
        }


        yield return LoadFiles(GTFS_folder);
    }

    private void Unzip(string pPath, string GTFS_folder)
    {
        List<string> fileOfZipList = new List<string>();

        string lBaseFolder = Path.GetFullPath(GTFS_folder);
        string lBasePrefix = lBaseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? lBaseFolder : lBaseFolder + Path.DirectorySeparatorChar;

        using (FileStream fsInput = new FileStream(pPath, FileMode.Open, FileAccess.Read))
        {
            using (ZipFile zf = new ZipFile(fsInput))
            {
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                        continue;

                    string lTargetPath = Path.GetFullPath(Path.Combine(lBaseFolder, zipEntry.Name));
                    // The prefix ends with a separator, so a sibling folder whose name starts the
                    // same way, such as X_GTFS2 next to X_GTFS, does not pass. Entries whose
                    // resolved path leaves the folder, as with "../" parts, are skipped.
                    if (!lTargetPath.StartsWith(lBasePrefix, System.StringComparison.Ordinal))
                    {
                        Debug.LogWarning("Ignored gtfs entry outside of folder : " + zipEntry.Name);
                        continue;
                    }

                    using (var zipStream = zf.GetInputStream(zipEntry))
                    {
                        using (FileStream writer = File.Create(lTargetPath))
                        {
                            zipStream.CopyTo(writer);
                            fileOfZipList.Add(zipEntry.Name);
                        };
                    }
                }
            }
        }

        // Deletes top-level files that did not come from this zip, so tables from an earlier feed
        // are not parsed again. It only runs when extraction finished without throwing.
        List<string> fileToRemove = new List<string>();

        foreach(string file in Directory.GetFiles(GTFS_folder))
        {
            if(!fileOfZipList.Contains(Path.GetFileName(file)))
                fileToRemove.Add(file);
        }

        for (int i = 0; i < fileToRemove.Count; i++)
            File.Delete(fileToRemove[i]);
    }

    /// <summary>
    /// Files are parsed in the order Directory.GetFiles returns, which is not guaranteed. Nothing
    /// here links one table to another; linking waits for the init steps in Setup, after every feed
    /// is loaded. File names match case-sensitively, and files other than these eight are ignored.
    /// </summary>
    private IEnumerator LoadFiles(string GTFS_folder)
    {
        foreach (var file in Directory.GetFiles(GTFS_folder))
        {
            var fileName = Path.GetFileName(file);
            Debug.Log("GTFS loading : " + fileName);

            switch (fileName)
            {
                case "agency.txt":
                    yield return LoadGTFSFile<Agency>(file);
                    break;
                case "stops.txt":
                    yield return LoadGTFSFile<Stops>(file);
                    break;
                case "routes.txt":
                    yield return LoadGTFSFile<Routes>(file);
                    break;
                case "trips.txt":
                    yield return LoadGTFSFile<Trips>(file);
                    break;
                case "stop_times.txt":
                    yield return LoadGTFSFile<StopTimes>(file);
                    break;
                case "shapes.txt":
                    yield return LoadGTFSFile<Shapes>(file);
                    break;
                case "calendar.txt":
                    yield return LoadGTFSFile<Calendar>(file);
                    break;
                case "calendar_dates.txt":
                    yield return LoadGTFSFile<CalendarDates>(file);
                    break;
            }

            yield return null;
        }
    }

    private IEnumerator LoadGTFSFile<T>(string path) where T : GTFSInfo
    {
        var lines = File.ReadAllLines(path);
        if (lines.Length > 1)
        {
            for (int i = 1; i < lines.Length; i++)
            {
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    System.Activator.CreateInstance(typeof(T), lines[0], lines[i]);

                    if (i % 10 == 0)
                    {
                        LoadingManager.SetSecondCompletion((float)i / (float)lines.Length);
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Set the mode of the module. It can have different behaviour.
    /// </summary>
    /// <param name="pMode">The mode you want to set.</param>
    /// <returns>Return true if the mode is managed.</returns>
    public bool SetMode(int pMode)
    {
        // Every mode is accepted.
        return true;
    }

    /// <summary>
    /// Update every frame.
    /// </summary>
    public void UpdateModule()
    {
    }

    /// <summary>
    /// Activate the module.
    /// </summary>
    public void Activate()
    {
    }

    /// <summary>
    /// Deactivate the module.
    /// </summary>
    public void Deactivate()
    {
    }

    /// <summary>
    /// Update the language on this module.
    /// </summary>
    public void UpdateLanguage()
    {
    }
    #endregion
}
