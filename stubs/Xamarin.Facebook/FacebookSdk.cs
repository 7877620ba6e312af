// Stand-in for Xamarin.Facebook.FacebookSdk, AccessToken and FacebookException: the SDK's setup and the signed-in token.
using Android.Content;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static string ClientToken { get; set; }

        public static void SdkInitialize(Context applicationContext)
        {
        }
    }

    public sealed class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token, string userId)
        {
            Token = token;
            UserId = userId;
        }

        // The token of the signed-in account, or null once logged out.
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string Token { get; }

        public string UserId { get; }
    }

    public class FacebookException : Java.Lang.Exception
    {
        public FacebookException(string message) : base(message)
        {
        }
    }
}
