using Android.Content;
using Xamarin.Facebook;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// The Facebook SDK's callback manager for the app. MainActivity hands it every activity
    /// result; the login's result reaches the callback FacebookSignInServiceiAndroid registered.
    /// </summary>
    public class FacebookAndroid
    {
        public static FacebookAndroid Instance { get; } = new FacebookAndroid();

        public ICallbackManager CallbackManager { get; } = CallbackManagerFactory.Create();

        private FacebookAndroid()
        {
        }

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            return CallbackManager.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
