using System.Net;

namespace BelbeVia.Models.Infrastructure
{
    /// <summary>
    /// One HTTP answer: the status, the raw text and the parsed data, or an error message.
    /// </summary>
    public class ResponseData<T>
    {
        public bool IsSuccessful { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMessage { get; set; }
        public T Data { get; set; }
        public string StringData { get; set; }

        public static ResponseData<T> ErrorResponse(string message)
        {
            return new ResponseData<T>
            {
                IsSuccessful = false,
                ErrorMessage = message
            };
        }
    }
}
