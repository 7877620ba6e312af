using System.Threading.Tasks;
using BelbeVia.Models.Infrastructure;
using TusDotNetClient;

namespace BelbeVia.Infrastructure
{
    /// <summary>
    /// The tus client for story videos. Headers and the chunked upload are TusClient's own; the
    /// create also hands back the video id the stream server sends in its stream-media-id header.
    /// </summary>
    public class CmTusClient : TusClient, ICmTusClient
    {
        async Task<(string url, string videoId)> ICmTusClient.CreateAsync(string url, long uploadLength, params (string name, string value)[] metadata)
        {
            var response = await CreateUploadAsync(url, uploadLength, metadata);
            response.Headers.TryGetValue("stream-media-id", out var videoId);
            return (response.Headers["Location"], videoId);
        }
    }
}
