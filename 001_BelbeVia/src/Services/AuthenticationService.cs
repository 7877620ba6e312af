/*
 * Runs the sign-in and password flows against the API: email/password, Facebook and Apple login,
 * password reset and password change. On success, every login-style call follows the same
 * sequence: remove the cm_token entry from secure storage, call DeAuthenticate on the shared HTTP
 * client, then store the serialized AuthTokenDto under cm_token. SaveNewPassword counts as
 * login-style because the reset endpoint also answers with a token. The reset path is spread over
 * three calls: ResetPassword posts the email, SendResetPasswordCode checks a code, and
 * SaveNewPassword posts the code with the new password. All calls except ChangePassword are sent
 * with needAuth false. Failures return the server's error text, and any exception is logged and
 * replaced by a fixed message.
 */
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using BelbeVia.Infrastructure;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace BelbeVia.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// Client for every request here. Its DeAuthenticate is called each time a new token is
        /// stored.
        /// </summary>
        private readonly ITaldeRexHttpClient _apiclient;
        private readonly IAccountService _accountService;
        private readonly INotificationRegistrationService _notificationRegistrationService;

        public AuthenticationService(ITaldeRexHttpClient apiclient, IAccountService accountService, INotificationRegistrationService notificationRegistrationService)
        {
            _apiclient = apiclient;
            _accountService = accountService;
            _notificationRegistrationService = notificationRegistrationService;
        }

        public async Task<RequestResult<object>> LoginWithEmailPassword(string email, string password)
        {
            try
            {
                // Form-encoded body in the OAuth 2.0 password-grant shape (grant_type=password
                // plus credentials), not JSON like the other calls in this class.
                var content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("grant_type", "password"),
                    new KeyValuePair<string, string>("Username", email),
                    new KeyValuePair<string, string>("Password", password),
                });

                // Sent to the token route itself with an empty subroute, and without
                // authentication, since this call is what obtains a token.
                var response = await _apiclient.Post<AuthTokenDto>(
                    route: "token",
                    subroute: string.Empty,
                    content: content,
                    needAuth: false);

                // Both a success flag and a token body are required. A successful reply with no
                // body counts as failure and leaves storage untouched.
                if (response.IsSuccessful && response.Data != null)
                {
                    SecureStorage.Remove("cm_token");
                    _apiclient.DeAuthenticate();
                    // The AuthTokenDto is stored as received, serialized to JSON, so any reader of
                    // cm_token gets exactly the fields of that type.
                    await SecureStorage.SetAsync("cm_token", JsonConvert.SerializeObject(response.Data));                    
                    
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = true
                    };
                }
                // The server's error text is passed through, and nothing is written to storage on
                // this path.
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = response.ErrorMessage
                };

            }
            catch (Exception ex)
            {
                // The caller gets a fixed message rather than the exception text.
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error loging in!"
                };
            }
        }

        public async Task<RequestResult<object>> ResetPassword(string email)
        {
            try
            {
                var resetPasswordDto = new ResetPasswordDto
                {
                    EmailAddress = email
                };

                // Posts only the email address to /password/forgot. Success means the server
                // accepted the request; no token is involved and storage is not touched.
                var response = await _apiclient.Post<string>(
                    route: $"v1/accounts",
                    subroute: $"/password/forgot",
                    content: new StringContent(JsonConvert.SerializeObject(resetPasswordDto), Encoding.UTF8, "application/json"),
                    needAuth: false);           
                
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
                    ResponseMessage = "Error resetting password!"
                };
            }
        }

        public async Task<RequestResult<object>> SendResetPasswordCode(string code)
        {
            try
            {
                var codeDto = new ConfirmationCodeDto
                {
                    Code = code
                };

                // The reply is a ResetPasswordCodeDto, and its IsValid flag decides the outcome.
                var response = await _apiclient.Post<ResetPasswordCodeDto>(
                    route: "v1/accounts",
                    subroute: "/password/code",
                    content: new StringContent(JsonConvert.SerializeObject(codeDto), Encoding.UTF8, "application/json"),
                    needAuth: false);

                // All three conditions must hold: a successful response, a body, and IsValid true.
                // For example, a successful reply carrying IsValid false gives IsRequestSuccessful
                // false with whatever ErrorMessage the client set.
                return new RequestResult<object>
                {
                    IsRequestSuccessful = response.IsSuccessful && response.Data != null && response.Data.IsValid,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error sending reset password code!"
                };
            }
        }

        public async Task<RequestResult<object>> SaveNewPassword(string password, string code)
        {
            try
            {

                // The code is sent again with the new password. This method does not itself
                // require SendResetPasswordCode to have been called first.
                var newPassDto = new NewPasswordDto
                {
                     Code = code,
                     NewPassword = password
                };

                var response = await _apiclient.Post<AuthTokenDto>(
                    route: $"v1/accounts",
                    subroute: $"/password/reset",
                    content: new StringContent(JsonConvert.SerializeObject(newPassDto), Encoding.UTF8, "application/json"),
                    needAuth: false);

                // A successful reset returns a token, so the user ends up signed in through the
                // same storage steps as a login.
                if (response.IsSuccessful && response.Data != null)
                {
                    SecureStorage.Remove("cm_token");
                    _apiclient.DeAuthenticate();
                    await SecureStorage.SetAsync("cm_token", JsonConvert.SerializeObject(response.Data));

                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = true
                    };
                }                
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error saving new password!"
                };
            }
        }

        public async Task<RequestResult<object>> ChangePassword(string oldPassword, string newPassword)
        {
            try
            {

                var changePassDto = new ChangePasswordDto
                {
                    OldPassword               = oldPassword,
                    NewPassword               = newPassword
                };

                // needAuth is true because this route changes the current user's password.
                var response = await _apiclient.Post<string>(
                    route: $"v1/accounts",
                    subroute: $"/password",
                    content: new StringContent(JsonConvert.SerializeObject(changePassDto), Encoding.UTF8, "application/json"),
                    needAuth: true);

                // Nothing is stored locally on success, so the current cm_token entry stays in
                // place.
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
                    ResponseMessage = "Error changing password!"
                };
            }
        }

        public async Task<RequestResult<object>> LoginWithFacebook(string facebookId, string accessToken)
        {
            try
            {
                // The Facebook id and access token are forwarded as given, and the reply is an
                // AuthTokenDto like the other logins.
                var loginDto = new FacebookLoginDto
                {
                    AccessToken = accessToken,
                    FacebookId = facebookId
                };

                var response = await _apiclient.Post<AuthTokenDto>(
                   route: $"v1/accounts",
                   subroute: $"/login/facebook",
                   content: new StringContent(JsonConvert.SerializeObject(loginDto), Encoding.UTF8, "application/json"),
                   needAuth: false);
                              
                // Same success test and token replacement as LoginWithEmailPassword. Only a
                // body-bearing successful reply changes storage.
                if (response.IsSuccessful && response.Data != null)
                {
                    SecureStorage.Remove("cm_token");
                    _apiclient.DeAuthenticate();
                   await SecureStorage.SetAsync("cm_token", JsonConvert.SerializeObject(response.Data));
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = true
                    };
                }
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error login with facebook!"
                };
            }
        }

        public async Task<RequestResult<object>> LoginWithApple(string appleId, string email, string name, string token)
        {
            try
            {
                // All four values go into the JSON body as given, including empty or null email
                // and name.
                var loginDto = new AppleLoginDto
                {
                    AppleId = appleId,
                    Email = email,
                    Name = name,
                    Token = token
                };

                var response = await _apiclient.Post<AuthTokenDto>(
                   route: $"v1/accounts",
                   subroute: $"/login/apple",
                   content: new StringContent(JsonConvert.SerializeObject(loginDto), Encoding.UTF8, "application/json"),
                   needAuth: false);

                // Same success test and token replacement as the other login methods. Failure
                // leaves any existing token untouched.
                if (response.IsSuccessful && response.Data != null)
                {
                    SecureStorage.Remove("cm_token");
                    _apiclient.DeAuthenticate();
                    await SecureStorage.SetAsync("cm_token", JsonConvert.SerializeObject(response.Data));
                    return new RequestResult<object>
                    {
                        IsRequestSuccessful = true
                    };
                }
                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = response.ErrorMessage
                };
            }
            catch (Exception ex)
            {
                ex.Log();

                return new RequestResult<object>
                {
                    IsRequestSuccessful = false,
                    ResponseMessage = "Error login with apple!"
                };
            }
        }
    }
}
