// Stand-in for the openrouteservice routing service (another program, not part of this repository): answers on
// 127.0.0.1 the two requests of JourneyModule and IsochroneModule, in openrouteservice's shapes, computed from the request:
// - POST /v2/directions/{profile}/geojson {"coordinates":[[lon,lat],...]}: a route through the coordinates (straight
//   lines, a point every 25 m) with its distance (metres) and its duration (seconds) at the profile's speed;
// - POST /v2/isochrones/{profile} {"locations":[[lon,lat]],"range":[...],"range_type":"time"|"distance"}: for each
//   location and range (seconds or metres), the zone reachable at the profile's speed, a polygon around the location.
// Speeds: foot-walking 5 km/h, cycling-regular 15 km/h, driving-car 50 km/h. Given a key, requests whose Authorization
// header is not that key are refused (403), as openrouteservice does.
// Usage: dotnet run --project stubs/Servers/RoutingServer -- <port> [<key>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class RoutingServer
{
    private const double cEarthRadius = 6371008.8;
    private const double cStep = 25.0;
    private const int cZoneSides = 36;

    // Metres per second.
    private static readonly Dictionary<string, double> mSpeeds = new Dictionary<string, double>
    {
        { "foot-walking", 5 / 3.6 }, { "cycling-regular", 15 / 3.6 }, { "driving-car", 50 / 3.6 }
    };

    public static int Main(string[] pArgs)
    {
        int lPort;
        if (pArgs.Length < 1 || pArgs.Length > 2 || !int.TryParse(pArgs[0], out lPort))
        {
            Console.Error.WriteLine("usage: RoutingServer <port> [<key>]");
            return 2;
        }
        string lKey = pArgs.Length > 1 ? pArgs[1] : null;
        WebApplicationBuilder lBuilder = WebApplication.CreateSlimBuilder();
        lBuilder.Logging.SetMinimumLevel(LogLevel.Warning);
        lBuilder.WebHost.UseUrls("http://127.0.0.1:" + lPort);
        WebApplication lApp = lBuilder.Build();
        lApp.Use(async (pContext, pNext) =>
        {
            Console.WriteLine(pContext.Request.Method + " " + pContext.Request.Path);
            if (lKey != null && pContext.Request.Headers.Authorization.ToString() != lKey)
            {
                pContext.Response.StatusCode = 403;
                await pContext.Response.WriteAsync("{\"error\":\"Access to this API has been disallowed\"}");
                return;
            }
            await pNext();
        });
        lApp.MapPost("/v2/directions/{profile}/geojson", pContext => Answer(pContext, Directions));
        lApp.MapPost("/v2/isochrones/{profile}", pContext => Answer(pContext, Isochrones));
        Console.WriteLine("RoutingServer on http://127.0.0.1:" + lPort);
        lApp.Run();
        return 0;
    }

    private static async Task Answer(HttpContext pContext, Func<double, JsonNode, JsonNode> pCompute)
    {
        JsonNode lRequest = JsonNode.Parse(await new StreamReader(pContext.Request.Body).ReadToEndAsync());
        JsonNode lAnswer = pCompute(mSpeeds[(string)pContext.Request.RouteValues["profile"]], lRequest);
        pContext.Response.ContentType = "application/geo+json";
        await pContext.Response.WriteAsync(lAnswer.ToJsonString());
    }

    private static JsonNode Directions(double pSpeed, JsonNode pRequest)
    {
        JsonArray lGiven = pRequest["coordinates"].AsArray();
        JsonArray lLine = new JsonArray();
        double lDistance = 0;
        for (int i = 0; i < lGiven.Count; ++i)
        {
            double lLon = (double)lGiven[i][0], lLat = (double)lGiven[i][1];
            if (i > 0)
            {
                double lFromLon = (double)lGiven[i - 1][0], lFromLat = (double)lGiven[i - 1][1];
                // Unlike openrouteservice, which follows the road network, each leg is a straight
                // line in longitude and latitude between two given points. For example, a 60 m leg
                // gives ceil(2.4) = 3 steps, so 2 points are added between its ends.
                double lLength = Distance(lFromLon, lFromLat, lLon, lLat);
                int lSteps = Math.Max(1, (int)Math.Ceiling(lLength / cStep));
                for (int s = 1; s < lSteps; ++s)
                {
                    lLine.Add(Position(lFromLon + (lLon - lFromLon) * s / lSteps, lFromLat + (lLat - lFromLat) * s / lSteps));
                }
                lDistance += lLength;
            }
            lLine.Add(Position(lLon, lLat));
        }
        // Duration is distance over one fixed speed, where openrouteservice uses the speeds of the
        // roads taken: 1000 m on foot-walking gives 1000 / (5 / 3.6) = 720 s.
        JsonObject lSummary = new JsonObject { ["distance"] = Math.Round(lDistance, 1), ["duration"] = Math.Round(lDistance / pSpeed, 1) };
        // Only the first and last indices are listed, whereas openrouteservice gives one index per
        // given coordinate, so intermediate waypoints get none here.
        JsonObject lProperties = new JsonObject { ["summary"] = lSummary, ["way_points"] = new JsonArray(0, lLine.Count - 1) };
        return Collection(new JsonArray(Feature(lProperties, "LineString", lLine)));
    }

    private static JsonNode Isochrones(double pSpeed, JsonNode pRequest)
    {
        bool lTime = (string)pRequest["range_type"] != "distance";
        JsonArray lLocations = pRequest["locations"].AsArray();
        JsonArray lFeatures = new JsonArray();
        for (int g = 0; g < lLocations.Count; ++g)
        {
            double lLon = (double)lLocations[g][0], lLat = (double)lLocations[g][1];
            foreach (JsonNode lRange in pRequest["range"].AsArray())
            {
                // The zone is a circle, not the area reachable over roads as in openrouteservice.
                // For example, 600 s on foot-walking gives a radius of 600 × 5 / 3.6 ≈ 833 m.
                double lRadius = lTime ? (double)lRange * pSpeed : (double)lRange;
                JsonArray lRing = new JsonArray();
                for (int i = 0; i <= cZoneSides; ++i)
                {
                    double lAngle = 2 * Math.PI * (i % cZoneSides) / cZoneSides;
                    lRing.Add(Position(lLon + lRadius * Math.Sin(lAngle) / (cEarthRadius * Math.Cos(lLat * Math.PI / 180)) * 180 / Math.PI,
                                       lLat + lRadius * Math.Cos(lAngle) / cEarthRadius * 180 / Math.PI));
                }
                JsonObject lProperties = new JsonObject { ["group_index"] = g, ["value"] = (double)lRange, ["center"] = Position(lLon, lLat) };
                lFeatures.Add(Feature(lProperties, "Polygon", new JsonArray(lRing)));
            }
        }
        return Collection(lFeatures);
    }

    /// <summary>Great-circle distance in metres.</summary>
    private static double Distance(double pLon1, double pLat1, double pLon2, double pLat2)
    {
        double lRad = Math.PI / 180;
        double lH = Math.Pow(Math.Sin((pLat2 - pLat1) * lRad / 2), 2) + Math.Cos(pLat1 * lRad) * Math.Cos(pLat2 * lRad) * Math.Pow(Math.Sin((pLon2 - pLon1) * lRad / 2), 2);
        return 2 * cEarthRadius * Math.Asin(Math.Sqrt(lH));
    }

    private static JsonArray Position(double pLon, double pLat)
    {
        return new JsonArray(Math.Round(pLon, 6), Math.Round(pLat, 6));
    }

    private static JsonObject Collection(JsonArray pFeatures)
    {
        return new JsonObject { ["type"] = "FeatureCollection", ["features"] = pFeatures };
    }

    private static JsonObject Feature(JsonObject pProperties, string pType, JsonArray pCoordinates)
    {
        return new JsonObject { ["type"] = "Feature", ["properties"] = pProperties, ["geometry"] = new JsonObject { ["type"] = pType, ["coordinates"] = pCoordinates } };
    }
}
