// Stand-in for all the app's servers, on 127.0.0.1, serving from its own data folder:
// - remote config      GET  /remote-config-learning-sampler?version=&platform=   (remote-config.example)
// - content            GET  /content?g=&v=&cn=&t=&s=                              (content.example)
// - A/B test           POST /v1                                                   (api.ab-testing.example)
// - featured track     GET  /weekly-featured-track-learning-sampler?platform=     (featured-tracks.example)
// - analytics events   POST /events, GET /events                                  (events.example)
// - purchase check     POST /0.4/in_app/validation/android                        (validation-backend.example)
// The app's https://*.example URLs reach it by path (SAMPLER_SERVER). Data folder layout:
// settings.json (content key parts, A/B tests), remote-config-learning-sampler.json,
// weekly-featured-track-learning-sampler.json, content/config/<name>, content/asset-bundle/<platform>/
// (asset files, zipped on request), content/sample-pack/<pack id>/ (audio files, zipped on request).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SamplerStubs.Server
{
    /// <summary>One event of an analytics batch, as the app's GameEventSender sends it.</summary>
    public sealed record AnalyticsEvent(string InstallationId, string Type, string Value, long LocalTsMillis, bool Online,
        string VendorId, string AppsFlyerId, string AbTests, string Configs);

    /// <summary>One POST /events body with the app headers it came with.</summary>
    public sealed record EventBatch(DateTimeOffset ReceivedAt, string AppId, string AppVersion, string DeviceType,
        IReadOnlyList<AnalyticsEvent> Events);

    public static class SamplerServer
    {
        private sealed class State
        {
            public string Data;
            public readonly List<EventBatch> Batches = new List<EventBatch>();
        }

        /// <summary>
        /// Starts the server on url (e.g. "http://127.0.0.1:0" for a free port) serving dataFolder
        /// (null: DefaultDataFolder) and returns once it listens. Stop it with StopAsync/DisposeAsync.
        /// </summary>
        public static WebApplication Start(string url, string dataFolder = null)
        {
            string data = Path.GetFullPath(dataFolder ?? DefaultDataFolder());
            if (!File.Exists(Path.Combine(data, "settings.json"))) throw new ArgumentException("No settings.json in data folder " + data);
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions {ContentRootPath = data});
            builder.Logging.ClearProviders().AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(new State {Data = data});
            WebApplication app = builder.Build();
            Map(app);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>The address the server listens on, e.g. "http://127.0.0.1:5080" (the bound port when 0 was asked).</summary>
        public static string Address(WebApplication app)
        {
            return app.Urls.First().TrimEnd('/');
        }

        /// <summary>The analytics batches received so far, oldest first.</summary>
        public static IReadOnlyList<EventBatch> EventBatches(WebApplication app)
        {
            State state = app.Services.GetRequiredService<State>();
            lock (state.Batches) return state.Batches.ToList();
        }

        /// <summary>Forgets the analytics batches received so far.</summary>
        public static void ClearEventBatches(WebApplication app)
        {
            State state = app.Services.GetRequiredService<State>();
            lock (state.Batches) state.Batches.Clear();
        }

        /// <summary>data/ beside the program (copied to the output), else stubs/Server/data above it.</summary>
        public static string DefaultDataFolder()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, "data");
            if (File.Exists(Path.Combine(beside, "settings.json"))) return beside;
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Server", "data");
                if (File.Exists(Path.Combine(candidate, "settings.json"))) return candidate;
            }

            return beside;
        }

        private static void Map(WebApplication app)
        {
            State state = app.Services.GetRequiredService<State>();
            app.Use(async (context, next) =>
            {
                await next();
                Console.WriteLine("server: " + context.Request.Method + " " + context.Request.Path + context.Request.QueryString + " -> " + context.Response.StatusCode);
            });

            app.MapGet("/remote-config-learning-sampler", (HttpRequest request) =>
            {
                string version = request.Query["version"], platform = request.Query["platform"];
                if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(platform)) return Results.BadRequest();
                JsonNode statuses = ReadJson(state, "remote-config-learning-sampler.json")?[platform];
                string status = (string) (statuses?[version] ?? statuses?["*"]);
                return status == null ? Results.NotFound() : Results.Json(new JsonObject {["status"] = status});
            });

            app.MapGet("/weekly-featured-track-learning-sampler", (HttpRequest request) =>
            {
                string platform = request.Query["platform"];
                if (!(ReadJson(state, "weekly-featured-track-learning-sampler.json")?[platform ?? ""] is JsonObject track)) return Results.NotFound();
                // "muted" is what the app turns into a won subscription: this server never grants one.
                track["muted"] = false;
                return Results.Json(track);
            });

            app.MapGet("/content", (HttpRequest request) => Content(state, request));

            app.MapPost("/v1", async (HttpRequest request) =>
            {
                JsonNode body = await ReadBody(request);
                string installationId = (string) body?["installation_id"], key = (string) body?["abtest_key"];
                string deviceType = (string) body?["device_type"];
                if (string.IsNullOrEmpty(installationId) || key == null || deviceType == null) return Results.BadRequest();
                if (!(ReadJson(state, "settings.json")?["AbTests"]?[key]?[deviceType] is JsonArray variations) || variations.Count == 0)
                {
                    return Results.NotFound();
                }

                // The same installation always gets the same variation.
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(installationId));
                uint index = ((uint) hash[0] << 24 | (uint) hash[1] << 16 | (uint) hash[2] << 8 | hash[3]) % (uint) variations.Count;
                return Results.Json(new JsonObject {["key"] = (string) variations[(int) index]});
            });

            app.MapPost("/events", async (HttpRequest request) =>
            {
                JsonNode body = await ReadBody(request);
                if (!(body?["events"] is JsonArray events)) return Results.BadRequest();
                var batch = new EventBatch(DateTimeOffset.UtcNow, request.Headers["X-APP-ID"], request.Headers["X-App-Version"],
                    request.Headers["X-Device-Type"], events.Select(e => new AnalyticsEvent(
                        Text(e?["installation_id"]), Text(e?["event_type"]), Text(e?["value"]), Number(e?["local_ts_millis"]),
                        Flag(e?["online"]), Text(e?["vendor_id"]), Text(e?["apps_flyer_id"]), Text(e?["abtests"]), Text(e?["configs"]))).ToList());
                lock (state.Batches) state.Batches.Add(batch);
                Console.WriteLine("events: " + batch.Events.Count + " from " + (batch.Events.FirstOrDefault()?.InstallationId ?? "?") + ": " +
                                  string.Join(", ", batch.Events.Select(e => e.Type + (string.IsNullOrEmpty(e.Value) ? "" : "=" + e.Value) + (e.Online ? "" : " (offline)"))));
                return Results.Json(new JsonObject {["received"] = batch.Events.Count});
            });

            app.MapGet("/events", () =>
            {
                lock (state.Batches) return Results.Json(new {batches = state.Batches.ToList()});
            });

            app.MapPost("/0.4/in_app/validation/android", async (HttpRequest request) =>
            {
                JsonNode body = await ReadBody(request);
                if (!(body?["in_apps"] is JsonArray inApps)) return Results.BadRequest();
                // Nothing is ever validated: there is no store behind this stand-in.
                var validation = new JsonArray();
                foreach (string sku in inApps.Select(i => Text(i?["sku"])).Where(s => s != null).Distinct())
                {
                    validation.Add(new JsonObject {["sku"] = sku, ["validated"] = false});
                }

                return Results.Json(new JsonObject {["validation"] = validation});
            });
        }

        private static readonly Regex SafeName = new Regex("^[A-Za-z0-9][A-Za-z0-9_.-]*$");
        private static readonly Regex AssetBundleName = new Regex("^asset-bundle-([a-z]+)-(.+)$");
        private static readonly Regex SamplePackName = new Regex("^(.+)-opus\\.zip$");

        /// <summary>Checks the token as AdditionalContentEndPoint makes it, then serves the named content.</summary>
        private static IResult Content(State state, HttpRequest request)
        {
            string group = request.Query["g"], version = request.Query["v"], name = request.Query["cn"];
            string token = request.Query["t"], salt = request.Query["s"];
            JsonNode settings = ReadJson(state, "settings.json");
            string key = (string) settings?["ContentKeyPart1"] + (string) settings?["ContentKeyPart2"];
            if (token == null || salt == null || version == null || name == null ||
                !CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(token), Encoding.UTF8.GetBytes(Token(key, version, name, salt))))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }

            string content = Path.Combine(state.Data, "content");
            switch (group)
            {
                case "config":
                {
                    string file = Path.Combine(content, "config", name);
                    return SafeName.IsMatch(name) && File.Exists(file) ? Results.Bytes(File.ReadAllBytes(file), "application/json") : Results.NotFound();
                }
                case "asset-bundle":
                {
                    Match match = AssetBundleName.Match(name);
                    string folder = match.Success ? Path.Combine(content, "asset-bundle", match.Groups[1].Value) : null;
                    if (folder == null || match.Groups[2].Value != version || !Directory.Exists(folder)) return Results.NotFound();
                    return Results.Bytes(Zip(folder), "application/octet-stream");
                }
                case "sample-pack":
                {
                    Match match = SamplePackName.Match(name);
                    string id = match.Success ? match.Groups[1].Value : null;
                    string folder = id != null && SafeName.IsMatch(id) && !id.Contains("..") ? Path.Combine(content, "sample-pack", id) : null;
                    if (folder == null || !Directory.Exists(folder)) return Results.NotFound();
                    return Results.Bytes(Zip(folder), "application/zip");
                }
                default:
                    return Results.NotFound();
            }
        }

        /// <summary>
        /// The token as AdditionalContentEndPoint.GenerateTokenHolder computes it:
        /// H(H(H(H(salt) + H(key)) + H(name)) + H(version)), H = base64 of SHA-256 of the UTF-8 text.
        /// </summary>
        public static string Token(string key, string version, string name, string salt)
        {
            static string H(string text) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
            return H(H(H(H(salt) + H(key)) + H(name)) + H(version));
        }

        /// <summary>A zip of the folder's files, paths relative to it with '/' separators, in name order.</summary>
        private static byte[] Zip(string folder)
        {
            var output = new MemoryStream();
            using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string entryName = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    using (Stream entry = zip.CreateEntry(entryName, CompressionLevel.Optimal).Open())
                    using (FileStream input = File.OpenRead(file))
                    {
                        input.CopyTo(entry);
                    }
                }
            }

            return output.ToArray();
        }

        private static JsonNode ReadJson(State state, string file)
        {
            string path = Path.Combine(state.Data, file);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        private static async Task<JsonNode> ReadBody(HttpRequest request)
        {
            try
            {
                return await JsonNode.ParseAsync(request.Body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Text(JsonNode node)
        {
            return node is JsonValue value ? value.ToString() : node?.ToJsonString();
        }

        private static long Number(JsonNode node)
        {
            return node is JsonValue value && value.TryGetValue(out long number) ? number : 0;
        }

        private static bool Flag(JsonNode node)
        {
            return node is JsonValue value && value.TryGetValue(out bool flag) && flag;
        }
    }

    internal static class Program
    {
        /// <summary>dotnet run --project stubs/Server -- [--urls http://127.0.0.1:5080] [--data FOLDER]</summary>
        private static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080", data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls") url = args[++i];
                else if (args[i] == "--data") data = args[++i];
            }

            WebApplication app = SamplerServer.Start(url, data);
            Console.WriteLine("Sampler server on " + SamplerServer.Address(app) + ", data " + Path.GetFullPath(data ?? SamplerServer.DefaultDataFolder()));
            app.WaitForShutdown();
        }
    }
}
