// Stand-in for the Instant System API (another program, not part of this repository): answers on 127.0.0.1 the requests
// of InstantSystemModule from the network described in <folder>/network.json, whatever the path before the endpoint:
//   GET <base>/lines                                         the lines
//   GET <base>/lines/<line>/directions                       their directions: encoded shape, stop points
//   GET <base>/lines/<line>/directions/<direction>/timetables the day's journeys, one time per stop point
//   GET <base>/lines/<line>/todInformation                   the zone of an on-demand line (GeoJSON in a string)
//   GET <base>/stopAreas                                     the stop areas
//   GET <base>/stopAreas/<stop area>/departures              the next departures from now, by line and direction
//   POST <base>/journeys                                     a journey on foot between the body's from and to, at its time
// Each endpoint is a method that builds its answer from the network or the request. Usage:
// dotnet run --project stubs/Servers/InstantSystem -- <folder> <port>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class InstantSystemServer
{
    public const string cNetworkFile = "network.json";
    private const int cDepartureCount = 3;
    private const double cWalkSpeed = 1.25;
    private const double cEarthRadius = 6371000;

    // network.json: { "lines": [ { "id", "sName", "lName", "color", "textColor", "operatorId",
    //     "directions": [ { "direction": "OUTWARD"|"RETURN", "display", "first": "HH:mm", "last": "HH:mm", "every": minutes,
    //                       "shape": [[lon, lat], ...],
    //                       "stopPoints": [ { "id", "name", "lat", "lon", "stopArea", "minutes": after the first stop } ] } ],
    //     "zone": [[lon, lat], ...] (an on-demand line) } ],
    //   "stopAreas": [ { "id", "name", "lat", "lon" } ] }
    private static JsonNode mNetwork;

    public static int Main(string[] pArgs)
    {
        int lPort;
        if (pArgs.Length != 2 || !File.Exists(Path.Combine(pArgs[0], cNetworkFile)) || !int.TryParse(pArgs[1], out lPort))
        {
            Console.Error.WriteLine("usage: InstantSystem <folder holding " + cNetworkFile + "> <port>");
            return 2;
        }
        mNetwork = JsonNode.Parse(File.ReadAllText(Path.Combine(pArgs[0], cNetworkFile)));
        WebApplicationBuilder lBuilder = WebApplication.CreateSlimBuilder();
        lBuilder.Logging.SetMinimumLevel(LogLevel.Warning);
        lBuilder.WebHost.UseUrls("http://127.0.0.1:" + lPort);
        WebApplication lApp = lBuilder.Build();
        lApp.Run(async pContext =>
        {
            Console.WriteLine(pContext.Request.Method + " " + pContext.Request.Path + pContext.Request.QueryString);
            string lBody = await new StreamReader(pContext.Request.Body).ReadToEndAsync();
            JsonNode lAnswer = Answer(pContext.Request.Method, pContext.Request.Path.Value.Trim('/').Split('/'), lBody);
            pContext.Response.StatusCode = lAnswer == null ? StatusCodes.Status404NotFound : StatusCodes.Status200OK;
            pContext.Response.ContentType = "application/json; charset=utf-8";
            await pContext.Response.WriteAsync(lAnswer == null ? "{\"error\":\"not found\"}" : lAnswer.ToJsonString(), Encoding.UTF8);
        });
        Console.WriteLine("InstantSystem: " + Path.GetFullPath(pArgs[0]) + " on http://127.0.0.1:" + lPort);
        lApp.Run();
        return 0;
    }

    /// <summary>The answer to the request, by the last segments of its path; null: nothing there.</summary>
    private static JsonNode Answer(string pMethod, string[] pPath, string pBody)
    {
        string Segment(int pFromEnd) => pPath.Length >= pFromEnd ? pPath[pPath.Length - pFromEnd] : null;
        if (pMethod == "POST" && Segment(1) == "journeys")
        {
            return Journeys(JsonNode.Parse(pBody));
        }
        if (pMethod != "GET")
        {
            return null;
        }
        if (Segment(1) == "lines")
        {
            return Lines();
        }
        if (Segment(3) == "lines" && Segment(1) == "directions")
        {
            return Directions(Line(Segment(2)));
        }
        if (Segment(5) == "lines" && Segment(3) == "directions" && Segment(1) == "timetables")
        {
            return Timetables(Direction(Line(Segment(4)), Segment(2)));
        }
        if (Segment(3) == "lines" && Segment(1) == "todInformation")
        {
            return TodInformation(Line(Segment(2)));
        }
        if (Segment(1) == "stopAreas")
        {
            return new JsonObject { ["stopAreas"] = mNetwork["stopAreas"].DeepClone() };
        }
        if (Segment(3) == "stopAreas" && Segment(1) == "departures")
        {
            return Departures(Find(mNetwork["stopAreas"], Segment(2)), DateTime.Now);
        }
        return null;
    }

    private static JsonNode Find(JsonNode pArray, string pId)
    {
        return pArray?.AsArray().FirstOrDefault(pItem => (string)pItem["id"] == pId);
    }

    private static JsonNode Line(string pId)
    {
        return Find(mNetwork["lines"], pId);
    }

    private static JsonNode Direction(JsonNode pLine, string pDirection)
    {
        return pLine?["directions"]?.AsArray().FirstOrDefault(pItem => (string)pItem["direction"] == pDirection);
    }

    /// <summary>A line's own fields, without its directions and zone.</summary>
    private static JsonObject Describe(JsonNode pLine)
    {
        JsonObject lLine = new JsonObject();
        foreach (string lKey in new[] { "id", "sName", "lName", "color", "textColor", "operatorId" })
        {
            lLine[lKey] = pLine[lKey]?.DeepClone();
        }
        return lLine;
    }

    private static JsonNode Lines()
    {
        return new JsonObject { ["lines"] = new JsonArray(mNetwork["lines"].AsArray().Select(pLine => (JsonNode)Describe(pLine)).ToArray()) };
    }

    private static JsonNode Directions(JsonNode pLine)
    {
        if (pLine?["directions"] == null)
        {
            return null;
        }
        JsonArray lDirections = new JsonArray();
        foreach (JsonNode lDirection in pLine["directions"].AsArray())
        {
            JsonArray lStopPoints = new JsonArray();
            foreach (JsonNode lStop in lDirection["stopPoints"].AsArray())
            {
                lStopPoints.Add(new JsonObject { ["id"] = lStop["id"].DeepClone(), ["name"] = lStop["name"].DeepClone(), ["lat"] = lStop["lat"].DeepClone(), ["lon"] = lStop["lon"].DeepClone() });
            }
            lDirections.Add(new JsonObject
            {
                ["direction"] = lDirection["direction"].DeepClone(),
                ["display"] = lDirection["display"].DeepClone(),
                ["shapes"] = new JsonArray(EncodePolyline(lDirection["shape"].AsArray())),
                ["stopPoints"] = lStopPoints
            });
        }
        return new JsonObject { ["directions"] = lDirections };
    }

    /// <summary>Minutes after midnight of each journey's start at the first stop: first, then every "every", up to last.</summary>
    private static List<int> Starts(JsonNode pDirection)
    {
        List<int> lStarts = new List<int>();
        int lLast = (int)TimeSpan.Parse((string)pDirection["last"], CultureInfo.InvariantCulture).TotalMinutes;
        for (int lStart = (int)TimeSpan.Parse((string)pDirection["first"], CultureInfo.InvariantCulture).TotalMinutes; lStart <= lLast; lStart += (int)pDirection["every"])
        {
            lStarts.Add(lStart);
        }
        return lStarts;
    }

    private static JsonNode Timetables(JsonNode pDirection)
    {
        if (pDirection == null)
        {
            return null;
        }
        JsonArray lStopPoints = new JsonArray();
        foreach (JsonNode lStop in pDirection["stopPoints"].AsArray())
        {
            lStopPoints.Add(new JsonObject { ["id"] = lStop["id"].DeepClone() });
        }
        JsonArray lJourneys = new JsonArray();
        foreach (int lStart in Starts(pDirection))
        {
            JsonArray lTimes = new JsonArray();
            foreach (JsonNode lStop in pDirection["stopPoints"].AsArray())
            {
                int lMinutes = lStart + (int)lStop["minutes"];
                lTimes.Add(new JsonObject { ["hours"] = lMinutes / 60 % 24, ["minutes"] = lMinutes % 60 });
            }
            lJourneys.Add(new JsonObject { ["times"] = lTimes });
        }
        return new JsonObject { ["stopPoints"] = lStopPoints, ["journeys"] = lJourneys };
    }

    /// <summary>The zone as a GeoJSON feature collection, written in a string as the API gives it.</summary>
    private static JsonNode TodInformation(JsonNode pLine)
    {
        if (pLine?["zone"] == null)
        {
            return null;
        }
        JsonObject lGeometry = new JsonObject { ["type"] = "Polygon", ["coordinates"] = new JsonArray(pLine["zone"].DeepClone()) };
        JsonObject lFeature = new JsonObject { ["type"] = "Feature", ["geometry"] = lGeometry };
        JsonObject lCollection = new JsonObject { ["type"] = "FeatureCollection", ["features"] = new JsonArray(lFeature) };
        return new JsonObject { ["geometries"] = lCollection.ToJsonString() };
    }

    /// <summary>
    /// For each line and direction that stops in the stop area, its next departures there from pNow (today's, then
    /// tomorrow's), as local date-times.
    /// </summary>
    private static JsonNode Departures(JsonNode pStopArea, DateTime pNow)
    {
        if (pStopArea == null)
        {
            return null;
        }
        JsonArray lLines = new JsonArray();
        foreach (JsonNode lLine in mNetwork["lines"].AsArray().Where(pLine => pLine["directions"] != null))
        {
            JsonArray lDirections = new JsonArray();
            foreach (JsonNode lDirection in lLine["directions"].AsArray())
            {
                JsonNode lStop = lDirection["stopPoints"].AsArray().FirstOrDefault(pStop => (string)pStop["stopArea"] == (string)pStopArea["id"]);
                if (lStop == null)
                {
                    continue;
                }
                IEnumerable<DateTime> lTimes = new[] { 0, 1 }.SelectMany(pDay => Starts(lDirection).Select(pStart => pNow.Date.AddDays(pDay).AddMinutes(pStart + (int)lStop["minutes"])));
                JsonArray lDepartures = new JsonArray();
                foreach (DateTime lTime in lTimes.Where(pTime => pTime >= pNow).Take(cDepartureCount))
                {
                    lDepartures.Add(new JsonObject { ["departureDateTime"] = lTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) });
                }
                lDirections.Add(new JsonObject
                {
                    ["direction"] = new JsonObject { ["direction"] = lDirection["direction"].DeepClone(), ["display"] = lDirection["display"].DeepClone() },
                    ["times"] = lDepartures
                });
            }
            if (lDirections.Count > 0)
            {
                lLines.Add(new JsonObject { ["line"] = Describe(lLine), ["directions"] = lDirections });
            }
        }
        return new JsonObject { ["stopAreas"] = new JsonArray(new JsonObject { ["stopArea"] = pStopArea.DeepClone(), ["lines"] = lLines }) };
    }

    /// <summary>
    /// The journey on foot from the request's "from" to its "to" ({"id": "ADDRESS|lon,lat"}), straight between them: its
    /// distance on the sphere, its duration at walking speed, leaving at departureDateTime or arriving at arrivalDateTime
    /// (UTC), given as local date-times as the API does.
    /// </summary>
    private static JsonNode Journeys(JsonNode pRequest)
    {
        double[] lFrom = Coordinates(pRequest["from"]);
        double[] lTo = Coordinates(pRequest["to"]);
        bool lArriving = pRequest["arrivalDateTime"] != null;
        DateTime lTime = DateTime.Parse((string)(pRequest["departureDateTime"] ?? pRequest["arrivalDateTime"]), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToLocalTime();
        double lLat1 = lFrom[1] * Math.PI / 180, lLat2 = lTo[1] * Math.PI / 180;
        double lHaversine = Math.Pow(Math.Sin((lLat2 - lLat1) / 2), 2) + Math.Cos(lLat1) * Math.Cos(lLat2) * Math.Pow(Math.Sin((lTo[0] - lFrom[0]) * Math.PI / 360), 2);
        double lDistance = 2 * cEarthRadius * Math.Asin(Math.Sqrt(lHaversine));
        int lSeconds = (int)Math.Round(lDistance / cWalkSpeed);
        string lStart = (lArriving ? lTime.AddSeconds(-lSeconds) : lTime).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        string lArrival = (lArriving ? lTime : lTime.AddSeconds(lSeconds)).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        JsonObject lPath = new JsonObject
        {
            ["mode"] = "WALK",
            ["shape"] = EncodePolyline(new JsonArray(new JsonArray(lFrom[0], lFrom[1]), new JsonArray(lTo[0], lTo[1]))),
            ["distance"] = Math.Round(lDistance),
            ["startdatetime"] = lStart,
            ["arrivaldatetime"] = lArrival
        };
        JsonObject lJourney = new JsonObject
        {
            ["modes"] = new JsonArray("WALK"),
            ["realstartdatetime"] = lStart,
            ["arrivaldatetime"] = lArrival,
            ["totaltime"] = lSeconds,
            ["totaltimewalker"] = lSeconds,
            ["paths"] = new JsonArray(lPath)
        };
        return new JsonObject { ["from"] = Place(pRequest["from"], lFrom), ["to"] = Place(pRequest["to"], lTo), ["journeys"] = new JsonArray(lJourney) };
    }

    /// <summary>[lon, lat] of a place given as {"id": "ADDRESS|lon,lat"}.</summary>
    private static double[] Coordinates(JsonNode pPlace)
    {
        string[] lLonLat = ((string)pPlace["id"]).Split('|').Last().Split(',');
        return new[] { double.Parse(lLonLat[0], CultureInfo.InvariantCulture), double.Parse(lLonLat[1], CultureInfo.InvariantCulture) };
    }

    private static JsonObject Place(JsonNode pPlace, double[] pLonLat)
    {
        return new JsonObject { ["type"] = "ADDRESS", ["id"] = pPlace["id"].DeepClone(), ["name"] = pLonLat[0].ToString(CultureInfo.InvariantCulture) + ", " + pLonLat[1].ToString(CultureInfo.InvariantCulture), ["lon"] = pLonLat[0], ["lat"] = pLonLat[1] };
    }

    /// <summary>Encoded polyline (Google's algorithm, 5 decimals, latitude then longitude) of [lon, lat] points.</summary>
    private static string EncodePolyline(JsonArray pPoints)
    {
        StringBuilder lEncoded = new StringBuilder();
        long lPreviousLat = 0;
        long lPreviousLon = 0;
        foreach (JsonNode lPoint in pPoints)
        {
            long lLat = (long)Math.Round((double)lPoint[1] * 1e5);
            long lLon = (long)Math.Round((double)lPoint[0] * 1e5);
            foreach (long lDelta in new[] { lLat - lPreviousLat, lLon - lPreviousLon })
            {
                long lValue = lDelta < 0 ? ~(lDelta << 1) : lDelta << 1;
                for (; lValue >= 0x20; lValue >>= 5)
                {
                    lEncoded.Append((char)((0x20 | (lValue & 0x1f)) + 63));
                }
                lEncoded.Append((char)(lValue + 63));
            }
            lPreviousLat = lLat;
            lPreviousLon = lLon;
        }
        return lEncoded.ToString();
    }
}
