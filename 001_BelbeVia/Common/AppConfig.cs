using System;

namespace BelbeVia.Common
{
    /// <summary>
    /// Server addresses for the QA and Prod environments. They come from environment variables so
    /// the app can be pointed at any server; the defaults are the stand-in server on this machine.
    /// </summary>
    public static class AppConfig
    {
        public static string BaseApiAddress => Setting("BELBEVIA_API_ADDRESS", "http://127.0.0.1:5080/");
        public static string ProdBaseApiAddress => Setting("BELBEVIA_PROD_API_ADDRESS", "http://localhost:5080/");
        public static string WebAddress => Setting("BELBEVIA_WEB_ADDRESS", "http://127.0.0.1:5080/web/");
        public static string ProdWebAddress => Setting("BELBEVIA_PROD_WEB_ADDRESS", "http://localhost:5080/web/");
        public static string StreamAddress => Setting("BELBEVIA_STREAM_ADDRESS", "http://127.0.0.1:5080/stream");

        public static string CommunityGuid = "11111111-1111-1111-1111-111111111111";
        public static string ProdCommunityGuid = "22222222-2222-2222-2222-222222222222";
        public static string QACloudflare = "qa-cloudflare-token";
        public static string ProdCloudflare = "prod-cloudflare-token";

        static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
