// Stand-in for Firebase.FirebaseApp: the default Firebase app of the process.
using Android.Content;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static readonly object gate = new object();
        static FirebaseApp instance;

        FirebaseApp()
        {
        }

        public static FirebaseApp Instance
        {
            get
            {
                lock (gate)
                    return instance ?? throw new Java.Lang.IllegalStateException("Default FirebaseApp is not initialized in this process. Make sure to call FirebaseApp.initializeApp(Context) first.");
            }
        }

        /// <summary>
        /// Always succeeds here; the real one returns null without configured Firebase options.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context)
        {
            lock (gate)
                return instance ?? (instance = new FirebaseApp());
        }
    }
}
