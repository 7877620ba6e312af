// Stand-in for TusDotNetClient.TusClient: tus 1.0 creation (POST) and chunked, resumable upload (HEAD, then PATCH) over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TusDotNetClient
{
    public class TusClient
    {
        const string TusVersion = "1.0.0";
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        // Sent with every request (e.g. Authorization).
        public Dictionary<string, string> AdditionalHeaders { get; } = new Dictionary<string, string>();

        // Creates an upload of uploadLength bytes and returns its absolute address (the Location header).
        public async Task<string> CreateAsync(string url, long uploadLength, params (string key, string value)[] metadata)
        {
            var response = await CreateUploadAsync(url, uploadLength, metadata).ConfigureAwait(false);
            return response.Headers["Location"];
        }

        // The same creation, returning the whole response (servers give more than the address in its headers,
        // e.g. a media id); its Location header is made absolute.
        public async Task<TusHttpResponse> CreateUploadAsync(string url, long uploadLength, params (string key, string value)[] metadata)
        {
            var request = NewRequest(HttpMethod.Post, url);
            request.Headers.Add("Upload-Length", uploadLength.ToString());
            if (metadata != null && metadata.Length > 0)
                request.Headers.Add("Upload-Metadata", string.Join(",", metadata.Select(m =>
                    m.value == null ? m.key : m.key + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m.value)))));
            request.Content = new ByteArrayContent(new byte[0]);

            var response = await SendAsync(request, CancellationToken.None, HttpStatusCode.Created).ConfigureAwait(false);
            if (!response.Headers.TryGetValue("Location", out var location) || string.IsNullOrEmpty(location))
                throw new HttpRequestException($"tus create at {url} gave no Location header");

            var headers = response.Headers.ToDictionary(h => h.Key, h => h.Value, StringComparer.OrdinalIgnoreCase);
            headers["Location"] = new Uri(new Uri(url), location).ToString();
            return new TusHttpResponse(response.StatusCode, headers, response.ResponseString);
        }

        // Uploads the stream to an upload created before, in chunks of chunkSize megabytes. It starts where the
        // server's Upload-Offset says, so an interrupted upload continues. Returns each PATCH's response.
        public async Task<List<TusHttpResponse>> UploadAsync(string url, Stream fileStream, double chunkSize = 5.0,
            CancellationToken cancellationToken = default)
        {
            // This stub returns a plain Task, whereas TusDotNetClient's UploadAsync returns a
            // TusOperation, which can also report upload progress.
            if (fileStream == null) throw new ArgumentNullException(nameof(fileStream));
            var chunkBytes = (int)Math.Ceiling(chunkSize * 1024 * 1024);
            if (chunkBytes <= 0) throw new ArgumentOutOfRangeException(nameof(chunkSize));

            var head = await SendAsync(NewRequest(HttpMethod.Head, url), cancellationToken, HttpStatusCode.OK, HttpStatusCode.NoContent)
                .ConfigureAwait(false);
            var offset = ReadOffset(head, url);
            long? length = head.Headers.TryGetValue("Upload-Length", out var l) && long.TryParse(l, out var parsed)
                ? parsed
                : fileStream.CanSeek ? fileStream.Length : (long?)null;

            SkipTo(fileStream, offset);
            var responses = new List<TusHttpResponse>();
            var buffer = new byte[chunkBytes];
            while (length == null || offset < length)
            {
                var read = await ReadChunkAsync(fileStream, buffer, cancellationToken).ConfigureAwait(false);
                if (read == 0) break;

                var request = NewRequest(new HttpMethod("PATCH"), url);
                request.Headers.Add("Upload-Offset", offset.ToString());
                request.Content = new ByteArrayContent(buffer, 0, read);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/offset+octet-stream");

                var response = await SendAsync(request, cancellationToken, HttpStatusCode.NoContent, HttpStatusCode.OK)
                    .ConfigureAwait(false);
                responses.Add(response);

                var next = ReadOffset(response, url);
                if (next != offset + read)
                {
                    // The server kept a different amount: go on from where it stands.
                    if (!fileStream.CanSeek) throw new HttpRequestException($"tus server at {url} stopped at {next}, expected {offset + read}");
                    fileStream.Seek(next, SeekOrigin.Begin);
                }
                offset = next;
            }
            return responses;
        }

        HttpRequestMessage NewRequest(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("Tus-Resumable", TusVersion);
            foreach (var header in AdditionalHeaders)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return request;
        }

        static async Task<TusHttpResponse> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken,
            params HttpStatusCode[] expected)
        {
            using (request)
            using (var response = await http.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                var body = response.Content == null ? "" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var all = response.Content == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                foreach (var header in all)
                    headers[header.Key] = string.Join(",", header.Value);
                if (response.Headers.Location != null)
                    headers["Location"] = response.Headers.Location.OriginalString;

                var result = new TusHttpResponse(response.StatusCode, headers, body);
                if (!expected.Contains(response.StatusCode))
                    throw new HttpRequestException(
                        $"tus {request.Method} {request.RequestUri} answered {(int)response.StatusCode} {response.ReasonPhrase}: {body}");
                return result;
            }
        }

        static long ReadOffset(TusHttpResponse response, string url)
        {
            if (response.Headers.TryGetValue("Upload-Offset", out var value) && long.TryParse(value, out var offset))
                return offset;
            throw new HttpRequestException($"tus server at {url} gave no Upload-Offset");
        }

        static void SkipTo(Stream stream, long offset)
        {
            if (stream.CanSeek)
            {
                stream.Seek(offset, SeekOrigin.Begin);
                return;
            }
            var buffer = new byte[81920];
            for (long left = offset; left > 0;)
            {
                var read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                if (read == 0) throw new EndOfStreamException();
                left -= read;
            }
        }

        // Fills the buffer unless the stream ends first.
        static async Task<int> ReadChunkAsync(Stream stream, byte[] buffer, CancellationToken cancellationToken)
        {
            var total = 0;
            while (total < buffer.Length)
            {
                var read = await stream.ReadAsync(buffer, total, buffer.Length - total, cancellationToken).ConfigureAwait(false);
                if (read == 0) break;
                total += read;
            }
            return total;
        }
    }
}
