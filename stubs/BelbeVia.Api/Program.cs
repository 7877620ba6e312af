// Stands in for the app's backend: starts the in-memory API server (port, Community header, bearer token, error bodies).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace BelbeVia.Api;

public static class Program
{
    /// <summary>dotnet run --project stubs/BelbeVia.Api -- [--port N | --urls URL] [--debug]</summary>
    public static Task Main(string[] args) => ApiServer.Build(args).RunAsync();
}

/// <summary>A server started in process (tests): its address ends with "/", as the app's AppConfig does.</summary>
public sealed class RunningApi(WebApplication app, string baseAddress) : IDisposable
{
    public WebApplication App { get; } = app;
    public string BaseAddress { get; } = baseAddress;

    public void Dispose()
    {
        App.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)App).Dispose();
    }
}

/// <summary>An API failure: POST answers {"Message", "ModelState"}, other methods the message as plain text.</summary>
public sealed class ApiError(int status, string message, string? field = null) : Exception(message)
{
    public int Status { get; } = status;
    public string? Field { get; } = field;
}

public static class ApiServer
{
    /// <summary>Starts a server on 127.0.0.1 (port 0 picks a free one) with fresh state from seed.json.</summary>
    public static RunningApi Start(int port = 0, bool debug = false)
    {
        var app = Build(debug ? ["--port", port.ToString(), "--debug"] : ["--port", port.ToString()]);
        app.StartAsync().GetAwaiter().GetResult();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new RunningApi(app, address.TrimEnd('/') + "/");
    }

    /// <summary>
    /// Address: --urls URL, else --port N, else env BELBEVIA_API_PORT, else 5080 (on localhost, i.e. 127.0.0.1 and ::1;
    /// port 0 binds 127.0.0.1 only). --debug or env BELBEVIA_API_DEBUG=1 turns on the /debug routes.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        string? Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
        var debug = args.Contains("--debug") || Environment.GetEnvironmentVariable("BELBEVIA_API_DEBUG") == "1";
        var port = Arg("--port") ?? Environment.GetEnvironmentVariable("BELBEVIA_API_PORT") ?? "5080";
        var urls = Arg("--urls") ?? (port == "0" ? "http://127.0.0.1:0" : $"http://localhost:{port}");

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(urls);
        builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 256L * 1024 * 1024);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        builder.Services.AddSingleton(services => Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"),
            services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First().TrimEnd('/') + "/"));
        builder.Services.AddSingleton<TusUploads>();

        var app = builder.Build();
        app.Use(Guard);
        Endpoints.MapApi(app);
        TusUploads.Map(app);
        Endpoints.MapWeb(app);
        if (debug)
            Endpoints.MapDebug(app);
        return app;
    }

    /// <summary>
    /// Requires the Community header on API calls, reads the bearer token into the caller, serialises everything but the tus
    /// upload on the store, and turns ApiError into the error body the app reads.
    /// </summary>
    private static async Task Guard(HttpContext h, RequestDelegate next)
    {
        var path = h.Request.Path.Value ?? "";
        var store = h.RequestServices.GetRequiredService<Store>();
        var gated = !path.StartsWith("/stream");
        var api = gated && !path.StartsWith("/media") && !path.StartsWith("/web") && !path.StartsWith("/debug");
        if (gated)
            await store.Gate.WaitAsync();
        try
        {
            if (api && !h.Request.Headers.ContainsKey("Community"))
                throw new ApiError(400, "The Community header is required.");
            var auth = h.Request.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : "";
            h.Items["caller"] = new Caller(token.Length > 0 ? store.UserForToken(token) : null, $"{h.Request.Scheme}://{h.Request.Host}/");
            await next(h);
        }
        catch (ApiError e) when (!h.Response.HasStarted)
        {
            h.Response.Clear();
            h.Response.StatusCode = e.Status;
            if (HttpMethods.IsPost(h.Request.Method))
                await h.Response.WriteAsJsonAsync(new Dictionary<string, object?>
                {
                    ["Message"] = e.Message,
                    ["ModelState"] = e.Field == null ? null : new Dictionary<string, string[]> { [e.Field] = [e.Message] },
                });
            else
            {
                h.Response.ContentType = "text/plain; charset=utf-8";
                await h.Response.WriteAsync(e.Message);
            }
        }
        finally
        {
            if (gated)
                store.Gate.Release();
        }
    }
}

/// <summary>Lenient reading of JSON bodies: names match without case, wrong types read as missing.</summary>
public static class JsonBody
{
    public static async Task<JsonObject> Read(HttpRequest r)
    {
        using var reader = new StreamReader(r.Body);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
            return new JsonObject();
        try
        {
            var node = JsonNode.Parse(text);
            return node as JsonObject ?? new JsonObject { ["value"] = node };
        }
        catch (System.Text.Json.JsonException)
        {
            throw new ApiError(400, "The request body is not valid JSON.");
        }
    }

    public static JsonNode? Get(this JsonObject o, string name) =>
        o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

    public static string? Str(this JsonObject o, string name) =>
        o.Get(name) is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    public static bool? Bool(this JsonObject o, string name) =>
        o.Get(name) is JsonValue v ? v.TryGetValue<bool>(out var b) ? b : v.TryGetValue<string>(out var s) && bool.TryParse(s, out b) ? b : null : null;

    public static int? Int(this JsonObject o, string name) =>
        o.Get(name) is JsonValue v ? v.TryGetValue<int>(out var i) ? i : v.TryGetValue<string>(out var s) && int.TryParse(s, out i) ? i : null : null;

    public static List<int> Ints(this JsonObject o, string name) =>
        o.Get(name) is JsonArray a ? a.OfType<JsonValue>().Select(v => v.TryGetValue<int>(out var i) ? i : (int?)null).OfType<int>().ToList() : new();

    /// <summary>The bool of a single-value body such as the app's LikeDto, whatever its property is called.</summary>
    public static bool? SingleBool(this JsonObject o, string preferred) =>
        o.Bool(preferred) ?? o.Select(p => p.Value is JsonValue v && v.TryGetValue<bool>(out var b) ? b : (bool?)null).FirstOrDefault(b => b != null);

    /// <summary>The text of a single-value body such as the app's CommentDto, whatever its property is called.</summary>
    public static string? SingleString(this JsonObject o, string preferred) =>
        o.Str(preferred) ?? o.Select(p => p.Value is JsonValue v && v.TryGetValue<string>(out var s) ? s : null).FirstOrDefault(s => s != null);
}
