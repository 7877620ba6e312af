/*
 * HTTP client contract whose verbs all return ResponseData<T>: Get and Post authenticate by
 * default but can opt out, Patch sends no body, Put requires content, and Delete always yields a
 * bool payload. Logout, DeAuthenticate and ReinstantiateHttpClient act on session and client
 * state.
 */
using BelbeVia.Models.Infrastructure;
using Prism.Navigation;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelbeVia.Infrastructure
{
    public interface ITaldeRexHttpClient
    {
        Task<ResponseData<T>> Get<T>(string service, string endpoint = "", bool authenticate = true);
        Task<ResponseData<T>> Patch<T>(string service, string endpoint);
        Task<ResponseData<T>> Post<T>(string route, string subroute, HttpContent content = null, bool needAuth = true);
        Task<ResponseData<T>> Put<T>(string service, string endpoint, HttpContent content);
        Task<ResponseData<bool>> Delete(string service, string endpoint);
        void Logout(INavigationParameters parmeters = null);
        void DeAuthenticate();
        void ReinstantiateHttpClient();
    }
}
