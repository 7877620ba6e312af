/*
 * Wraps the account endpoints of the API in methods that each make one call through the injected
 * HTTP client and return a RequestResult instead of throwing. The read methods (profile, stats,
 * username check, notification settings, web token) turn a response into a success flag plus data,
 * and map API DTOs to UI models where the types differ. The write methods (profile, notification
 * settings, delete) pass on only the server's success flag and error text. CreateAccount is the
 * one method that changes local state: once the server has created the user, it replaces the token
 * kept in secure storage under cm_token and then registers the device for notifications. Every
 * method catches any exception, logs it and reports failure.
 */
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using BelbeVia.Infrastructure;

using Newtonsoft.Json;

using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace BelbeVia.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Shared client for every call in this class; every route used here is v1/accounts with a
        /// varying subroute.
        /// </summary>
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;
        private readonly INotificationRegistrationService _notificationRegistrationService;

        public AccountService(ITaldeRexHttpClient taldeRexHttpClient, INotificationRegistrationService notificationRegistrationService)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
            _notificationRegistrationService = notificationRegistrationService;
        }

        /// <summary>
        /// Success needs both a successful response and non-null Data, but Data is passed to
        /// Mapper.Map either way, so callers should read Data only when IsRequestSuccessful is
        /// true.
        /// </summary>
        public async Task<RequestResult<UserProfile>> GetUserProfile()
        {
            try
            {
                var userProfileResponse = await _taldeRexHttpClient.Get<Models.Api.UserProfileDto>("v1/accounts", $"/profile");

                return new RequestResult<Models.Ui.UserProfile>
                {
                    IsRequestSuccessful = userProfileResponse.IsSuccessful && userProfileResponse.Data != null,
                    Data = Mapper.Map(userProfileResponse.Data)
                };
            }
            catch (Exception ex)
            {
                // An exception from the call or from the mapping is logged and becomes a failed
                // result with no message.
                ex.Log();

                return new RequestResult<Models.Ui.UserProfile>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        /// <summary>
        /// Works like GetUserProfile, against the /profile/stats subroute and with its own DTO and
        /// mapped model.
        /// </summary>
        public async Task<RequestResult<UserProfileStats>> GetUserProfileStats()
        {
            try
            {
                var userProfileResponse = await _taldeRexHttpClient.Get<Models.Api.UserProfileStatsDto>("v1/accounts", $"/profile/stats");

                return new RequestResult<Models.Ui.UserProfileStats>
                {
                    IsRequestSuccessful = userProfileResponse.IsSuccessful && userProfileResponse.Data != null,
                    Data = Mapper.Map(userProfileResponse.Data)
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<Models.Ui.UserProfileStats>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        public async Task<RequestResult<CheckUsernameResponseDto>> CheckUsernameAvailability(string username)
        {
            try
            {
                // The username goes into the query string exactly as given. This is the only Get
                // in this class that passes a third argument (false) instead of the client's
                // default for it.
                var response = await _taldeRexHttpClient.Get<CheckUsernameResponseDto>("v1/accounts", $"/usernames?UserName={username}", false);

                // The API DTO is returned unmapped, so the caller reads availability straight from
                // the API type.
                return new RequestResult<CheckUsernameResponseDto>
                {
                    IsRequestSuccessful = response.IsSuccessful && response.Data != null,
                    Data = response.Data
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<CheckUsernameResponseDto>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        public async Task<RequestResult<NotificationSettings>> GetNotificationSettings()
        {
            try
            {
                // The reply is mapped to the UI model, while UpdateNotificationSettings takes the
                // API DTO, so callers convert between the two.
                var response = await _taldeRexHttpClient.Get<Models.Api.NotificationSettingsDto>("v1/accounts", $"/notificationsettings");

                return new RequestResult<Models.Ui.NotificationSettings>
                {
                    IsRequestSuccessful = response.IsSuccessful && response.Data != null,
                    Data = Mapper.Map(response.Data)
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<Models.Ui.NotificationSettings>
                {
                    IsRequestSuccessful = false
                };
            }
        }

        public async Task<RequestResult<object>> CreateAccount(CreateUserDto dto)
        {
            try
            {
                // Posted to the bare v1/accounts route with an empty subroute and needAuth false,
                // because this runs before any token for the new user has been stored.
                var response = await _taldeRexHttpClient.Post<Models.Api.CreatedUserResultDto>(
                    route: "v1/accounts",
                    subroute: "",
                    content: new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json"),
                    needAuth: false);

                // On failure the server's error text is returned and the stored token is left as
                // it was.
                if (!response.IsSuccessful || response.Data == null)
                {
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = false,
                        ResponseMessage = response.ErrorMessage
                    };
                }

                // The created-user result is copied field by field into a LoginResultDto, and that
                // object, serialized to JSON, is what gets stored under cm_token.
                var authToken = new LoginResultDto
                {
                    AccessToken = response.Data.AccessToken,
                    ErrorMessage = response.Data.ErrorMessage,
                    ExpiresIn = response.Data.ExpiresIn,
                    Result = response.Data.Result,
                    UserName = response.Data.UserName,
                };

                // The old entry is removed and the client's DeAuthenticate is called before the
                // new token is written. Each token-storing path in AuthenticationService uses the
                // same three steps in the same order.
                SecureStorage.Remove("cm_token");
                _taldeRexHttpClient.DeAuthenticate();
                await SecureStorage.SetAsync("cm_token", JsonConvert.SerializeObject(authToken));

                // Device registration runs only after the new token is stored. If it throws, the
                // catch below reports failure even though the server has created the account and
                // the token is already saved.
                await _notificationRegistrationService.RegisterDeviceAsync();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = true
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                // Exceptions yield a fixed message instead of the exception text.
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Failed to create new user!"
                };
            }
        }

        public async Task<RequestResult<object>> UpdateAccountInfo(AccountInfoDto accountInfoDto)
        {
            try
            {
                // The reply body is ignored, so success is the response flag alone. ErrorMessage
                // is copied even when the call succeeded.
                var response = await _taldeRexHttpClient.Post<string>(
                    route: "v1/accounts",
                    subroute: "/profile",
                    content: new StringContent(JsonConvert.SerializeObject(accountInfoDto), Encoding.UTF8, "application/json"));

                return new RequestResult<object>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error saving account information!"
                };
            }
        }

        public async Task<RequestResult<object>> UpdateNotificationSettings(NotificationSettingsDto dto)
        {
            try
            {
                // Same shape as UpdateAccountInfo, posting the serialized DTO to
                // /notificationsettings with the client's default authentication setting.
                var response = await _taldeRexHttpClient.Post<string>(
                    route: "v1/accounts",
                    subroute: "/notificationsettings",
                    content: new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json"));

                return new RequestResult<object>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error saving notification settings!"
                };
            }
        }

        public async Task<RequestResult<string>> GetCmWebToken()
        {
            try
            {
                // The raw string body is returned as Data. Unlike the other reads here, the
                // failure path below also sets a message.
                var response = await _taldeRexHttpClient.Get<string>("v1/accounts", $"/cmtoken");

                return new RequestResult<string>
                {
                    IsRequestSuccessful = response.IsSuccessful && response.Data != null,
                    Data = response.Data
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<string>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error getting token!"
                };
            }
        }

        public async Task<RequestResult<object>> DeleteAccount()
        {
            try
            {
                // Delete against the bare route with an empty subroute. No data comes back, so
                // only the success flag and error text are forwarded, and no stored token is
                // cleared here.
                var response = await _taldeRexHttpClient.Delete("v1/accounts", "");

                return new RequestResult<object>
                {
                    IsRequestSuccessful = response.IsSuccessful,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error deleting account!"
                };
            }
        }
    }
}
