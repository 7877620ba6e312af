// Stand-in for Xamarin.Facebook.ICallbackManager/IFacebookCallback: activity results routed to the callback waiting for them.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Xamarin.Facebook
{
    public interface IFacebookCallback
    {
        void OnCancel();

        void OnError(FacebookException error);

        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
    }

    internal sealed class CallbackManager : Java.Lang.Object, ICallbackManager
    {
        readonly Dictionary<int, Func<int, Intent, bool>> callbacks = new Dictionary<int, Func<int, Intent, bool>>();

        internal void RegisterCallback(int requestCode, Func<int, Intent, bool> callback) => callbacks[requestCode] = callback;

        // Results for a request code nobody registered are not Facebook's and are left alone.
        public bool OnActivityResult(int requestCode, int resultCode, Intent data) =>
            callbacks.TryGetValue(requestCode, out var callback) && callback(resultCode, data);
    }
}
