// Stand-in for Xamarin.Facebook.Login.LoginManager/LoginResult: a login answered by BELBEVIA_FACEBOOK_ID/_TOKEN, cancelled when unset.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Xamarin.Facebook.Login
{
    public sealed class LoginResult : Java.Lang.Object
    {
        public LoginResult(AccessToken accessToken) => AccessToken = accessToken;

        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        // The request code the Facebook SDK uses for its login activity.
        internal const int LoginRequestCode = 0xface;
        const string UserIdExtra = "com.facebook.user_id";
        const string TokenExtra = "com.facebook.access_token";

        static readonly LoginManager instance = new LoginManager();

        LoginManager()
        {
        }

        public static LoginManager Instance => instance;

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).RegisterCallback(LoginRequestCode, (resultCode, data) =>
            {
                // Any result other than OK with a token is reported as a cancel; the Facebook SDK
                // calls OnError for login errors.
                if (resultCode == (int)Result.Ok && data != null && data.HasExtra(TokenExtra))
                {
                    AccessToken.CurrentAccessToken = new AccessToken(data.GetStringExtra(TokenExtra), data.GetStringExtra(UserIdExtra));
                    callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
                }
                else
                {
                    callback.OnCancel();
                }
                return true;
            });
        }

        // The login screen's answer comes back to the activity through OnActivityResult, as on a device.
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            // The permissions argument is ignored here, whereas the Facebook SDK asks the user for
            // them.
            var userId = Environment.GetEnvironmentVariable("BELBEVIA_FACEBOOK_ID");
            var token = Environment.GetEnvironmentVariable("BELBEVIA_FACEBOOK_TOKEN");
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token))
            {
                Instrumentation.DeliverActivityResult(activity, LoginRequestCode, Result.Canceled, null);
                return;
            }
            var data = new Intent().PutExtra(UserIdExtra, userId).PutExtra(TokenExtra, token);
            Instrumentation.DeliverActivityResult(activity, LoginRequestCode, Result.Ok, data);
        }

        /// <summary>
        /// Only the access token is cleared here; the SDK's logout also clears the current profile.
        /// </summary>
        public void LogOut() => AccessToken.CurrentAccessToken = null;
    }
}
