// Stand-in for Firebase.Analytics.FirebaseAnalytics: logged events and the user id, kept in memory.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        readonly List<KeyValuePair<string, Bundle>> events = new List<KeyValuePair<string, Bundle>>();

        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public string UserId { get; private set; }

        /// <summary>
        /// Names go unchecked here; the real library drops invalid event names, such as overlong
        /// ones.
        /// </summary>
        public void LogEvent(string name, Bundle parameters)
        {
            lock (events)
                events.Add(new KeyValuePair<string, Bundle>(name, parameters == null ? null : new Bundle(parameters)));
        }

        public void SetUserId(string id) => UserId = id;
    }
}
