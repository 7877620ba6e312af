/*
 * Wraps one HttpClient for the app's API, with its base address and Community header picked by
 * App.IsProd. Get, Post, Put and Patch run through RunWithRetry, which repeats a failed call up to
 * three more times with a 300 ms pause and stops on a 401. The bearer token is read from
 * SecureStorage "cm_token" just before a request whenever no Authorization header is set. Callers
 * get a ResponseData instead of an exception: data on success, and the body or error text with the
 * status on failure.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BelbeVia.Common;
using BelbeVia.Models.Infrastructure;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Navigation;
using BelbeVia.Models.Api;
using BelbeVia.Helpers;

namespace BelbeVia.Infrastructure
{
    public class TaldeRexHttpClient : ITaldeRexHttpClient, IDisposable
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// The Authorization header lives on this instance, so a client made by
        /// ReinstantiateHttpClient starts without it until Authenticate runs again.
        /// </summary>
        private HttpClient _client;

        /// <summary>
        /// Counts retries after the first try, so RunWithRetry makes at most RETRY_COUNT + 1 = 4
        /// calls.
        /// </summary>
        private const int RETRY_COUNT = 3;
        /// <summary>
        /// Pause after each attempt that does not end the loop.
        /// </summary>
        private readonly TimeSpan Delay = TimeSpan.FromMilliseconds(300);
        public TaldeRexHttpClient(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // The timeout is 120 seconds here, while ReinstantiateHttpClient sets 60.
            _client = new HttpClient
            {
                BaseAddress = new Uri(App.IsProd ? AppConfig.ProdBaseApiAddress : AppConfig.BaseApiAddress),
                Timeout = TimeSpan.FromSeconds(120)
            };
            _client.DefaultRequestHeaders.Add("Community", App.IsProd ? AppConfig.ProdCommunityGuid : AppConfig.CommunityGuid);
        }

        /// <summary>
        /// True whenever an Authorization header is on the client; Authenticate adds it, and
        /// DeAuthenticate and Logout remove it.
        /// </summary>
        private bool _authenticated => _client.DefaultRequestHeaders.Contains("Authorization");

        /// <summary>
        /// The stored token string is JSON read as AuthTokenDto, and its AccessToken is set as a
        /// Bearer header. With nothing stored it returns and changes nothing, and any exception,
        /// such as bad JSON, is logged rather than thrown.
        /// </summary>
        public async Task Authenticate()
        {
            try
            {
                var userCredentialsString = await SecureStorage.GetAsync("cm_token");

                if (string.IsNullOrEmpty(userCredentialsString))
                    return;

                var userCredentials = JsonConvert.DeserializeObject<AuthTokenDto>(userCredentialsString);

                // Removing first makes the new token replace an earlier one rather than sit beside
                // it.
                if (_client.DefaultRequestHeaders.Contains("Authorization"))
                    _client.DefaultRequestHeaders.Remove("Authorization");

                _client.DefaultRequestHeaders.Add("Authorization", $"Bearer {userCredentials.AccessToken}");
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        public async Task<ResponseData<T>> Get<T>(string service, string endpoint = "", bool authenticate = true)
        {
            return await RunWithRetry<T>(async () =>
            {
                return await GetMethod<T>(service, endpoint, authenticate);
            });
        }

        private async Task<ResponseData<T>> GetMethod<T>(string service, string endpoint, bool authenticate = true)
        {
            try
            {
                // The single & evaluates both operands, and with plain bools the result is the
                // same as &&: the token is loaded only when no header is set and the caller asked
                // for authentication.
                if (!_authenticated & authenticate)
                    await Authenticate();

                var response = await _client.GetAsync(service + endpoint);
                var responseString = await response.Content.ReadAsStringAsync();

                // A 4xx response returns the raw body as ErrorMessage with its status code, which
                // lets RunWithRetry spot a 401 and stop. Any other 4xx has IsSuccessful false and
                // so is retried: a 400 is sent four times, 300 ms apart, and the last response is
                // returned.
                if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                    return new ResponseData<T>
                    {
                        IsSuccessful = false,
                        StatusCode = response.StatusCode,
                        ErrorMessage = responseString
                    };

                // Non-success codes outside 4xx, such as 500, throw here and become
                // ResponseData<T>.ErrorResponse in the catch below.
                response.EnsureSuccessStatusCode();

                return new ResponseData<T>
                {
                    IsSuccessful = true,
                    Data = JsonConvert.DeserializeObject<T>(responseString)
                };
            }
            catch (Exception e)
            {
                // The error text depends on connectivity: the exception message when connected, a
                // fixed offline notice when not.
                return ResponseData<T>.ErrorResponse(CrossConnectivity.Current.IsConnected ? e.Message : "The internet connection appears to be offline.");
            }
        }

        public async Task<ResponseData<T>> Post<T>(string route, string subroute, HttpContent content = null, bool needAuth = true)
        {
            return await RunWithRetry<T>(async () =>
            {
                return await PostMethod<T>(route, subroute, content, needAuth);
            });
        }


        private async Task<ResponseData<T>> PostMethod<T>(string service, string endpoint, HttpContent content, bool authenticate = true)
        {
            try
            {
                if (!_authenticated & authenticate)
                    await Authenticate();

                var response = await _client.PostAsync(service + endpoint, content);
                var responseString = await response.Content.ReadAsStringAsync();

                if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                {
                    // For 4xx on POST, the body is read as an ErrorModel. The first message of the
                    // first ModelState entry is used when there is one, otherwise Message is used.
                    // An empty body gives no message. A body that is not JSON throws here and ends
                    // up in the catch below.
                    var error = JsonConvert.DeserializeObject<ErrorModel>(responseString);
                    return new ResponseData<T>
                    {
                        IsSuccessful = false,
                        StatusCode = response.StatusCode,
                        ErrorMessage = error?.ModelState != null && error.ModelState.Count > 0 ? error.ModelState.First().Value.First() : error?.Message
                    };
                }

                response.EnsureSuccessStatusCode();

                // Post, Put and Patch also keep the raw body in StringData and parse Data through
                // ParseData, so a body that cannot be read as T gives default data on a successful
                // response instead of an error.
                return new ResponseData<T>
                {
                    IsSuccessful = true,
                    StringData = responseString,
                    Data= ParseData<T>(responseString)
                };
            }
            catch (Exception e)
            {
                return ResponseData<T>.ErrorResponse(CrossConnectivity.Current.IsConnected ? e.Message : "The internet connection appears to be offline.");
            }
        }
        public async Task<ResponseData<T>> Put<T>(string service, string endpoint, HttpContent content)
        {
            return await RunWithRetry<T>(async () =>
            {
                return await PutMethod<T>(service, endpoint, content);
            });
        }
        private async Task<ResponseData<T>> PutMethod<T>(string service, string endpoint, HttpContent content)
        {
            try
            {
                // Put and Patch load the token whenever no header is set; they have no flag to
                // skip it as Get and Post do.
                if (!_authenticated)
                    await Authenticate();

                var response = await _client.PutAsync(service + endpoint, content);
                var responseString = await response.Content.ReadAsStringAsync();

                if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                    return new ResponseData<T>
                    {
                        IsSuccessful = false,
                        StatusCode = response.StatusCode,
                        ErrorMessage = responseString
                    };

                response.EnsureSuccessStatusCode();

                return new ResponseData<T>
                {
                    IsSuccessful = true,
                    StringData = responseString,
                    Data = ParseData<T>(responseString)
                };
            }
            catch (Exception e)
            {
                return ResponseData<T>.ErrorResponse(CrossConnectivity.Current.IsConnected ? e.Message : "The internet connection appears to be offline.");
            }
        }

        public async Task<ResponseData<T>> Patch<T>(string service, string endpoint)
        {
            return await RunWithRetry<T>(async () =>
            {
                return await PatchMethod<T>(service, endpoint);
            });
        }
        private async Task<ResponseData<T>> PatchMethod<T>(string service, string endpoint)
        {
            try
            {
                if (!_authenticated)
                    await Authenticate();

                // The PATCH request is sent with no body.
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), service + endpoint);

                var response = await _client.SendAsync(request);
                var responseString = await response.Content.ReadAsStringAsync();

                if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                    return new ResponseData<T>
                    {
                        IsSuccessful = false,
                        StatusCode = response.StatusCode,
                        ErrorMessage = responseString
                    };

                response.EnsureSuccessStatusCode();

                return new ResponseData<T>
                {
                    IsSuccessful = true,
                    StringData = responseString,
                    Data = ParseData<T>(responseString)
                };
            }
            catch (Exception e)
            {
                return ResponseData<T>.ErrorResponse(CrossConnectivity.Current.IsConnected ? e.Message : "The internet connection appears to be offline.");
            }
        }

        /// <summary>
        /// Delete runs once, outside RunWithRetry, and never loads the token, so it depends on a
        /// header set by an earlier call. A 2xx gives Data true, and its catch returns the
        /// exception text without the offline check.
        /// </summary>
        public async Task<ResponseData<bool>> Delete(string service, string endpoint)
        {
            try
            {

                var response = await _client.DeleteAsync(service + endpoint);
                var responseString = await response.Content.ReadAsStringAsync();

                if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                    return new ResponseData<bool>
                    {
                        IsSuccessful = false,
                        StatusCode = response.StatusCode,
                        ErrorMessage = responseString
                    };

                response.EnsureSuccessStatusCode();

                return new ResponseData<bool>
                {
                    IsSuccessful = true,
                    Data = true
                };
            }
            catch (Exception e)
            {
                return ResponseData<bool>.ErrorResponse(e.Message);
            }
        }

        /// <summary>
        /// Calls the operation until a 401, a success, or the fourth attempt, with a 300 ms delay
        /// after every other attempt. Example: three 500 responses and then a 200 make four calls
        /// with three pauses and return the 200 response.
        /// </summary>
        private async Task<ResponseData<T>> RunWithRetry<T>(Func<Task<ResponseData<T>>> operationToExecute)
        {
            ResponseData<T> apiResponse = new ResponseData<T>();

            try
            {
                int retryCounter = 0;
                while (retryCounter < RETRY_COUNT + 1)
                {
                    try
                    {
                        retryCounter++;

                        apiResponse = await operationToExecute();

                        // A 401 ends the loop at once and that response is returned. Logout runs
                        // only when a token header was present and the user is not a guest.
                        if (apiResponse.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if(_authenticated)
                            {
                                if (!App.GuestUser)
                                    Logout();
                            }
                            break;
                        }
                        else if(apiResponse.IsSuccessful || retryCounter > RETRY_COUNT)
                            break;
                    }
                    catch (Exception ex)
                    {
                        
                        // An exception from the operation is logged and retried. On the fourth
                        // attempt it is rethrown to the outer catch, which logs it and returns a
                        // failure with no data or message.
                        if (retryCounter > RETRY_COUNT) throw;
                        ex.Log();
                    }

                    // Reached after every attempt that did not break, including those that ended
                    // in a caught exception.
                    await Task.Delay(Delay);
                }

                return apiResponse;
            }
            catch(Exception ex)
            {
                ex.Log();
                return apiResponse = new ResponseData<T>
                {
                    IsSuccessful = false,
                };
            }
        }

        /// <summary>
        /// Logout returns at once; on the main thread it then deletes the stored token, clears the
        /// header and navigates to the login page. The leading "/" makes the navigation absolute,
        /// which in Prism replaces the navigation stack.
        /// </summary>
        public void Logout(INavigationParameters parameters = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                SecureStorage.Remove("cm_token");
                DeAuthenticate();
                await _navigationService.NavigateAsync("/"+Pages.LoginPage, parameters);
            });
        }

        /// <summary>
        /// The stored token is left in SecureStorage, so the next call that asks for authentication
        /// loads it again through Authenticate.
        /// </summary>
        public void DeAuthenticate()
        {
            if (_client.DefaultRequestHeaders.Contains("Authorization"))
                _client.DefaultRequestHeaders.Remove("Authorization");
        }

        /// <summary>
        /// A parse failure gives default(T): null for reference types, zero or false for value
        /// types.
        /// </summary>
        private  T ParseData<T>(string responseString)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(responseString);
            }
            catch(Exception ex)
            {
                return default;
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        public void ReinstantiateHttpClient()
        {
            _client = new HttpClient
            {
                BaseAddress = new Uri(App.IsProd? AppConfig.ProdBaseApiAddress : AppConfig.BaseApiAddress),
                Timeout = TimeSpan.FromSeconds(60)
            };
            _client.DefaultRequestHeaders.Add("Community", App.IsProd ? AppConfig.ProdCommunityGuid : AppConfig.CommunityGuid);
        }
    }
}
