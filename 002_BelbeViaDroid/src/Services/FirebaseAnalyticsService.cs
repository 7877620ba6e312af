/*
 * Every overload ends up in the dictionary overload. It copies each pair into a Bundle as a string
 * and logs the event id with that Bundle to the FirebaseAnalytics instance of the application
 * context.
 */
using System.Collections.Generic;
using Android.OS;
using BelbeVia.Infrastructure;
using Firebase.Analytics;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Logs the app's analytics events and user id to Firebase Analytics, parameters as a Bundle.
    /// </summary>
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        /// <summary>
        /// The instance is fetched on each use, not kept in a field.
        /// </summary>
        private FirebaseAnalytics Analytics => FirebaseAnalytics.GetInstance(Android.App.Application.Context);

        public void LogEvent(string eventId)
        {
            // With no parameters, the event is logged with a null Bundle.
            LogEvent(eventId, (IDictionary<string, string>)null);
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            LogEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            // The Bundle stays null when parameters is null, so no empty Bundle is sent. A
            // duplicate key is impossible because the input is a dictionary.
            Bundle bundle = null;
            if (parameters != null)
            {
                bundle = new Bundle();
                foreach (var parameter in parameters)
                    bundle.PutString(parameter.Key, parameter.Value);
            }
            Analytics.LogEvent(eventId, bundle);
        }

        public void SetUserId(string userId)
        {
            Analytics.SetUserId(userId);
        }
    }
}
