// Stand-in for TusDotNetClient.TusHttpResponse: the status, headers and body of one tus request.
using System;
using System.Collections.Generic;
using System.Net;

namespace TusDotNetClient
{
    public class TusHttpResponse
    {
        public TusHttpResponse(HttpStatusCode statusCode, IDictionary<string, string> headers, string responseString)
        {
            StatusCode = statusCode;
            Headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
            ResponseString = responseString;
        }

        public HttpStatusCode StatusCode { get; }

        // Response and content headers by name (any case); repeated values are joined with ",".
        public IReadOnlyDictionary<string, string> Headers { get; }

        public string ResponseString { get; }
    }
}
