// Stand-in for the company's InspectionAppAPI server: the minimal API (routes under /InspectionAppAPI/api)
// that answers the ShopInspection app from the JSON data files in data/ and stores submitted inspections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace InspectionApi
{
    /// <summary>
    /// Builds the InspectionAppAPI stand-in. Program.cs runs it; tests can start it in-process:
    /// <c>var app = InspectionApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" }); await app.StartAsync();</c>
    /// and read the bound address from <c>app.Urls</c>.
    /// The app talks to it through an HTTP proxy (absolute-form requests), so only the path is routed; the Host is ignored.
    /// </summary>
    public static class InspectionApiServer
    {
        public const string BasePath = "/InspectionAppAPI/api";
        public const string StoreEnvironmentVariable = "INSPECTIONAPI_STORE";

        /// <summary>The data/ folder copied next to the assembly.</summary>
        public static string DefaultDataDirectory
        {
            get
            {
                string nextToAssembly = Path.Combine(Path.GetDirectoryName(typeof(InspectionApiServer).Assembly.Location) ?? AppContext.BaseDirectory, "data");
                if (File.Exists(Path.Combine(nextToAssembly, "units.json")))
                    return nextToAssembly;
                return Path.Combine(AppContext.BaseDirectory, "data");
            }
        }

        /// <summary>Where submitted inspections are written: $INSPECTIONAPI_STORE, or a folder under the system temp dir.</summary>
        public static string DefaultStoreDirectory
        {
            get
            {
                string fromEnv = Environment.GetEnvironmentVariable(StoreEnvironmentVariable);
                return string.IsNullOrWhiteSpace(fromEnv) ? Path.Combine(Path.GetTempPath(), "InspectionApiStore") : fromEnv;
            }
        }

        public static WebApplication Build(string[] args, string dataDir = null, string storeDir = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory,
            });
            // Keep the host's start-up lines ("Now listening on ...") but not a log block per request.
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            // Submissions carry base64 photos.
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 256L * 1024 * 1024);

            var app = builder.Build();
            var data = new InspectionData(dataDir ?? DefaultDataDirectory);
            string store = storeDir ?? DefaultStoreDirectory;
            var log = app.Logger;

            RouteGroupBuilder api = app.MapGroup(BasePath);

            api.MapGet("/GetShopList", () => JsonResult(data.Load("shops.json")));

            api.MapGet("/GetLoginInfo", (HttpRequest req) =>
                JsonResult(data.CheckLogin(Query(req, "username"), Query(req, "password"))));

            api.MapGet("/GetInspectionData", (HttpRequest req) =>
            {
                string vehicle = Query(req, "vehicle");
                var trailers = new[] { Query(req, "trailer1"), Query(req, "trailer2"), Query(req, "trailer3") }
                    .Where(t => t.Length > 0).ToList();
                return data.TruckIntake(vehicle, trailers, out JsonNode body, out string error, out int status)
                    ? JsonResult(body)
                    : Results.Text(error, "text/plain; charset=utf-8", Encoding.UTF8, status);
            });

            api.MapGet("/GetTrailerInspectionData", (HttpRequest req) =>
                data.TrailerIntake(Query(req, "trailer"), out JsonNode body, out string error, out int status)
                    ? JsonResult(body)
                    : Results.Text(error, "text/plain; charset=utf-8", Encoding.UTF8, status));

            api.MapGet("/GetComponentCodes", (HttpRequest req) => JsonResult(data.ComponentCodes(Query(req, "baseCode"))));

            api.MapPost("/PutInspectionData", (HttpRequest req) => Store(req, false, store, log));
            api.MapPost("/PutTrailerInspectionData", (HttpRequest req) => Store(req, true, store, log));

            return app;
        }

        static string Query(HttpRequest req, string name) => req.Query[name].ToString().Trim();

        static IResult JsonResult(JsonNode node) =>
            Results.Text(node == null ? "null" : node.ToJsonString(), "application/json; charset=utf-8", Encoding.UTF8, 200);

        static async Task<IResult> Store(HttpRequest req, bool trailerOnly, string store, ILogger log)
        {
            string body;
            using (var reader = new StreamReader(req.Body, Encoding.UTF8))
                body = await reader.ReadToEndAsync();

            string error = ValidateInspection(body, trailerOnly, out string unit);
            if (error != null)
                return Results.Text(error, "text/plain; charset=utf-8", Encoding.UTF8, 400);

            Directory.CreateDirectory(store);
            string safeUnit = Regex.Replace(unit, "[^A-Za-z0-9_-]", "_");
            string name = $"{(trailerOnly ? "trailer-inspection" : "inspection")}_{safeUnit}_{DateTime.Now:yyyyMMdd-HHmmss-fff}_{Guid.NewGuid().ToString("N").Substring(0, 8)}.json";
            string path = Path.Combine(store, name);
            await File.WriteAllTextAsync(path, body, new UTF8Encoding(false));
            log.LogInformation("Stored {Kind} for {Unit} in {Path}", trailerOnly ? "trailer inspection" : "inspection", unit, path);

            return JsonResult(new JsonObject { ["saved"] = true, ["file"] = name });
        }

        /// <summary>Null when the body is a submission the app's PostInspectionModel / PostTrailerInspectionModel would produce; else why not.</summary>
        static string ValidateInspection(string body, bool trailerOnly, out string unit)
        {
            unit = "";
            JsonNode root;
            try
            {
                root = string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body);
            }
            catch (JsonException e)
            {
                return "The body is not valid JSON: " + e.Message;
            }
            if (root is not JsonObject obj)
                return "The body must be a JSON object holding an inspection.";

            if (string.IsNullOrWhiteSpace(Str(obj["Username"])))
                return "The inspection has no Username.";
            if (string.IsNullOrWhiteSpace(Str(obj["ShopId"])))
                return "The inspection has no ShopId.";
            if (obj["Inspections"] is not JsonObject)
                return "The inspection has no Inspections object.";
            if (obj["Damages"] != null && obj["Damages"] is not JsonObject)
                return "Damages must be an object.";

            if (trailerOnly)
            {
                if (obj["Trailer"] is not JsonObject trailer || string.IsNullOrWhiteSpace(Str(trailer["TrailerNumber"])))
                    return "A trailer inspection needs a Trailer with a TrailerNumber.";
                if (trailer["Tires"] != null && trailer["Tires"] is not JsonArray)
                    return "Trailer.Tires must be an array.";
                unit = Str(trailer["TrailerNumber"]);
            }
            else
            {
                if (obj["Truck"] is not JsonObject truck || string.IsNullOrWhiteSpace(Str(truck["UnitNumber"])))
                    return "An inspection needs a Truck with a UnitNumber (use PutTrailerInspectionData for a trailer on its own).";
                if (truck["Tires"] != null && truck["Tires"] is not JsonArray)
                    return "Truck.Tires must be an array.";
                if (obj["Trailers"] != null && obj["Trailers"] is not JsonArray)
                    return "Trailers must be an array.";
                unit = Str(truck["UnitNumber"]);
            }
            return null;
        }

        internal static string Str(JsonNode node) =>
            node is JsonValue v && v.TryGetValue(out string s) ? s : null;
    }

    /// <summary>Reads the data files on every request, so they can be edited while the server runs.</summary>
    internal sealed class InspectionData
    {
        static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        // "today", "today+20", "today-10", "today+1 14:30": dates relative to the day of the request.
        static readonly Regex DateToken = new Regex(@"^today(?:([+-]\d+))?(?: (\d{1,2}):(\d{2}))?$", RegexOptions.CultureInvariant);

        readonly string dir;

        public InspectionData(string dir)
        {
            this.dir = dir;
        }

        public JsonNode Load(string file)
        {
            string text = File.ReadAllText(Path.Combine(dir, file));
            JsonNode node = JsonNode.Parse(text, null, ReadOptions);
            return ResolveDates(node, DateTime.Today);
        }

        static JsonNode ResolveDates(JsonNode node, DateTime today)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (string key in obj.Select(p => p.Key).ToList())
                    {
                        JsonNode old = obj[key], resolved = ResolveDates(old, today);
                        if (!ReferenceEquals(old, resolved))
                            obj[key] = resolved;
                    }
                    return obj;
                case JsonArray arr:
                    for (int i = 0; i < arr.Count; i++)
                    {
                        JsonNode old = arr[i], resolved = ResolveDates(old, today);
                        if (!ReferenceEquals(old, resolved))
                            arr[i] = resolved;
                    }
                    return arr;
                case JsonValue val when val.TryGetValue(out string s):
                    Match m = DateToken.Match(s);
                    if (!m.Success)
                        return val;
                    DateTime date = today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0);
                    if (m.Groups[2].Success)
                        date = date.AddHours(int.Parse(m.Groups[2].Value)).AddMinutes(int.Parse(m.Groups[3].Value));
                    return JsonValue.Create(date.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                default:
                    return node;
            }
        }

        public JsonNode CheckLogin(string username, string password)
        {
            string error = null;
            if (username.Length == 0)
                error = "Please enter a username.";
            else if (password.Length == 0)
                error = "Please enter a password.";
            else
            {
                JsonObject user = Load("users.json").AsArray().OfType<JsonObject>()
                    .FirstOrDefault(u => string.Equals(InspectionApiServer.Str(u["username"]), username, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                    error = $"User {username} was not found.";
                else if (InspectionApiServer.Str(user["password"]) != password)
                    error = $"The password for {username} is incorrect.";
            }
            return new JsonObject { ["loginValid"] = error == null, ["error"] = error ?? "" };
        }

        public bool TruckIntake(string vehicle, List<string> trailerNumbers, out JsonNode body, out string error, out int status)
        {
            body = null;
            error = null;
            status = 200;
            if (vehicle.Length == 0)
            {
                status = 400;
                error = trailerNumbers.Count > 0
                    ? "No truck number was given. A trailer on its own is read with GetTrailerInspectionData."
                    : "Please enter a unit number.";
                return false;
            }

            JsonObject units = Load("units.json").AsObject();
            var errors = new List<string>();

            JsonObject truckEntry = FindTruck(units, vehicle);
            if (truckEntry == null)
                errors.Add(FindTrailer(units, vehicle) != null ? $"{vehicle} is a trailer, not a truck." : $"Unit {vehicle} was not found.");

            var trailers = new JsonArray();
            foreach (string number in trailerNumbers)
            {
                JsonObject trailer = FindTrailer(units, number);
                if (trailer == null)
                    errors.Add(FindTruck(units, number) != null ? $"{number} is a truck, not a trailer." : $"Trailer {number} was not found.");
                else
                    trailers.Add(trailer.DeepClone());
            }

            if (errors.Count > 0)
            {
                status = 404;
                error = string.Join(" ", errors);
                return false;
            }

            body = new JsonObject
            {
                ["Truck"] = truckEntry["Truck"].DeepClone(),
                ["Trailers"] = trailers,
                ["OperationsData"] = truckEntry["OperationsData"]?.DeepClone(),
                ["Damages"] = CompleteDamages(truckEntry["Damages"] as JsonObject),
            };
            return true;
        }

        public bool TrailerIntake(string number, out JsonNode body, out string error, out int status)
        {
            body = null;
            error = null;
            status = 200;
            if (number.Length == 0)
            {
                status = 400;
                error = "Please enter a trailer number.";
                return false;
            }
            JsonObject units = Load("units.json").AsObject();
            JsonObject trailer = FindTrailer(units, number);
            if (trailer == null)
            {
                status = 404;
                error = FindTruck(units, number) != null ? $"{number} is a truck, not a trailer." : $"Trailer {number} was not found.";
                return false;
            }
            body = new JsonObject { ["Trailer"] = trailer.DeepClone() };
            return true;
        }

        public JsonNode ComponentCodes(string baseCode)
        {
            JsonObject codes = Load("component-codes.json").AsObject();
            if (baseCode.Length == 0)
                return codes["SystemCodes"]?.DeepClone() ?? new JsonArray();

            if (codes["AssemblyCodes"] is JsonObject perSystem)
            {
                foreach (var pair in perSystem)
                {
                    if (string.Equals(pair.Key, baseCode, StringComparison.OrdinalIgnoreCase))
                        return pair.Value?.DeepClone() ?? new JsonArray();
                }
            }
            return new JsonArray();
        }

        static JsonObject FindTruck(JsonObject units, string number) =>
            (units["Trucks"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().FirstOrDefault(e =>
                e["Truck"] is JsonObject t && string.Equals(InspectionApiServer.Str(t["UnitNumber"]), number, StringComparison.OrdinalIgnoreCase));

        static JsonObject FindTrailer(JsonObject units, string number) =>
            (units["Trailers"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().FirstOrDefault(t =>
                string.Equals(InspectionApiServer.Str(t["TrailerNumber"]), number, StringComparison.OrdinalIgnoreCase));

        // The app walks every side list and the claims without null checks, so a unit without damages gets empty lists.
        static JsonObject CompleteDamages(JsonObject damages)
        {
            var result = damages == null ? new JsonObject() : (JsonObject)damages.DeepClone();
            foreach (string list in new[] { "Front", "Rear", "Driver", "Passenger", "Claims" })
            {
                if (result[list] is not JsonArray)
                    result[list] = new JsonArray();
            }
            return result;
        }
    }
}
