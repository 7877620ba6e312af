// Stand-in for Firebase.Messaging.FirebaseMessaging: the device's push token, one per process.
using System;

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        static readonly FirebaseMessaging instance = new FirebaseMessaging();
        readonly string token = Guid.NewGuid().ToString("N");

        FirebaseMessaging()
        {
        }

        public static FirebaseMessaging Instance
        {
            get
            {
                _ = FirebaseApp.Instance;
                return instance;
            }
        }

        /// <summary>
        /// Random here; real tokens are fetched from Firebase servers asynchronously.
        /// </summary>
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(new Java.Lang.String(token));
    }
}
