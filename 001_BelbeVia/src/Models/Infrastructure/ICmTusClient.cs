using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TusDotNetClient;

namespace BelbeVia.Models.Infrastructure
{
    public interface ICmTusClient
    {
        /// <summary>
        /// These headers are added to the upload requests.
        /// </summary>
        Dictionary<string, string> AdditionalHeaders { get; }

        /// <summary>
        /// Creates an upload and returns its address together with the video id the server sends.
        /// </summary>
        Task<(string url, string videoId)> CreateAsync(string url, long uploadLength, params (string name, string value)[] metadata);
        /// <summary>
        /// The chunk size is a double with a default of 5, and every chunk's HTTP response is
        /// returned.
        /// </summary>
        Task<List<TusHttpResponse>> UploadAsync(string url, Stream fileStream, double chunkSize = 5, CancellationToken cancellationToken = default);
    }
}
