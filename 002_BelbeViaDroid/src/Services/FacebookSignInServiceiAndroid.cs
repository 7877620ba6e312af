/*
 * Turns the SDK's callback-style login into a Task. SignInAsync registers a new LoginCallback,
 * starts the login from MainActivity.Instance, and hands back the task of that callback's
 * TaskCompletionSource.
 */
using System.Threading.Tasks;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Facebook login through the SDK's LoginManager. The account comes back through
    /// MainActivity.OnActivityResult and FacebookAndroid's callback manager; a cancelled login
    /// gives null.
    /// </summary>
    public class FacebookSignInServiceiAndroid : IFacebookSignInService
    {
        public Task<FacebookAccount> SignInAsync()
        {
            var callback = new LoginCallback();
            // The callback is registered before the login starts, so the result that comes back
            // through the shared callback manager has somewhere to go.
            LoginManager.Instance.RegisterCallback(FacebookAndroid.Instance.CallbackManager, callback);
            LoginManager.Instance.LogInWithReadPermissions(MainActivity.Instance, new[] { "public_profile", "email" });
            // This task completes only when one of LoginCallback's methods runs, which happens
            // after the activity result arrives.
            return callback.Result.Task;
        }

        public void SignOut()
        {
            LoginManager.Instance.LogOut();
        }

        /// <summary>
        /// It derives from Java.Lang.Object so the Java SDK can hold and call this object.
        /// </summary>
        private class LoginCallback : Java.Lang.Object, IFacebookCallback
        {
            public TaskCompletionSource<FacebookAccount> Result { get; } = new TaskCompletionSource<FacebookAccount>();

            public void OnCancel()
            {
                // TrySet is used here and below, so a second report after the task has finished is
                // ignored instead of throwing.
                Result.TrySetResult(null);
            }

            public void OnError(FacebookException error)
            {
                Result.TrySetException(error);
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                // The SDK passes a LoginResult as a plain Java object. Only the access token's
                // user id and token go into the account.
                var accessToken = ((LoginResult)result).AccessToken;
                Result.TrySetResult(new FacebookAccount { Id = accessToken.UserId, Token = accessToken.Token });
            }
        }
    }
}
