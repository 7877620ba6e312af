// Stands in for the video stream service (Cloudflare Stream's tus 1.0 upload): create, resume, append, and the finished video served back.
namespace BelbeVia.Api;

public sealed class TusUploads
{
    private const long MaxSize = 1024L * 1024 * 1024;
    private readonly Dictionary<string, Upload> _uploads = new();

    private sealed class Upload(long length)
    {
        public long Length { get; } = length;
        public MemoryStream Data { get; } = new();
    }

    /// <summary>The address a finished upload plays from; null while it is unknown or incomplete.</summary>
    public string? VideoUrl(string uid, string baseUrl)
    {
        // A finished upload plays here once its last byte arrives, while Cloudflare Stream first
        // encodes the video.
        lock (_uploads)
            return _uploads.TryGetValue(uid, out var u) && u.Data.Length == u.Length ? $"{baseUrl}stream/{uid}" : null;
    }

    public static void Map(WebApplication app)
    {
        app.MapMethods("/stream", ["OPTIONS"], (HttpContext h) =>
        {
            Headers(h);
            h.Response.Headers["Tus-Version"] = "1.0.0";
            h.Response.Headers["Tus-Extension"] = "creation";
            h.Response.Headers["Tus-Max-Size"] = MaxSize.ToString();
            return Results.NoContent();
        });

        // Create: Upload-Length gives the size; the answer carries Location and the media id (stream-media-id).
        app.MapPost("/stream", (HttpContext h, TusUploads t) =>
        {
            // No Authorization header is checked here, while Cloudflare Stream's API only creates
            // an upload for a request carrying an API token.
            Headers(h);
            if (!long.TryParse(h.Request.Headers["Upload-Length"], out var length) || length < 0)
                return Results.Text("The Upload-Length header is required.", statusCode: 400);
            if (length > MaxSize)
                return Results.Text("The upload is too large.", statusCode: 413);
            var uid = Guid.NewGuid().ToString("N");
            lock (t._uploads)
                t._uploads[uid] = new Upload(length);
            h.Response.Headers.Location = $"{h.Request.Scheme}://{h.Request.Host}/stream/{uid}";
            h.Response.Headers["stream-media-id"] = uid;
            return Results.StatusCode(201);
        });

        app.MapMethods("/stream/{uid}", ["HEAD"], (string uid, HttpContext h, TusUploads t) =>
        {
            Headers(h);
            lock (t._uploads)
            {
                if (!t._uploads.TryGetValue(uid, out var u))
                    return Results.NotFound();
                h.Response.Headers["Upload-Offset"] = u.Data.Length.ToString();
                h.Response.Headers["Upload-Length"] = u.Length.ToString();
                h.Response.Headers.CacheControl = "no-store";
                return Results.Ok();
            }
        });

        // Append: the chunk must start at the current offset; the answer gives the new offset.
        app.MapPatch("/stream/{uid}", async (string uid, HttpContext h, TusUploads t) =>
        {
            Headers(h);
            var type = h.Request.ContentType;
            // A missing or empty Content-Type passes here, though tus 1.0 has the server answer
            // 415 to any PATCH not sent as application/offset+octet-stream.
            if (!string.IsNullOrEmpty(type) && !type.StartsWith("application/offset+octet-stream"))
                return Results.Text("The Content-Type must be application/offset+octet-stream.", statusCode: 415);
            if (!long.TryParse(h.Request.Headers["Upload-Offset"], out var offset))
                return Results.Text("The Upload-Offset header is required.", statusCode: 400);
            using var chunk = new MemoryStream();
            await h.Request.Body.CopyToAsync(chunk);
            lock (t._uploads)
            {
                if (!t._uploads.TryGetValue(uid, out var u))
                    return Results.NotFound();
                if (offset != u.Data.Length)
                    return Results.Text($"The upload is at offset {u.Data.Length}.", statusCode: 409);
                if (offset + chunk.Length > u.Length)
                    return Results.Text("The chunk goes past the Upload-Length.", statusCode: 413);
                chunk.WriteTo(u.Data);
                h.Response.Headers["Upload-Offset"] = u.Data.Length.ToString();
                return Results.NoContent();
            }
        });

        app.MapGet("/stream/{uid}", (string uid, TusUploads t) =>
        {
            lock (t._uploads)
                return t._uploads.TryGetValue(uid, out var u) && u.Data.Length == u.Length
                    ? Results.File(u.Data.ToArray(), "video/mp4", enableRangeProcessing: true)
                    : Results.NotFound();
        });
    }

    private static void Headers(HttpContext h) => h.Response.Headers["Tus-Resumable"] = "1.0.0";
}
