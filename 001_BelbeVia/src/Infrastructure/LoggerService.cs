/*
 * Records each message both as an App Center Analytics event and on the debug output; Log and
 * LogException do exactly the same two things.
 */
using System.Diagnostics;
using BelbeVia.Infrastructure;
using Microsoft.AppCenter.Analytics;
using Raygun4Xamarin.Forms;

namespace BelbeVia.Infrastructure
{
    public class LoggerService :ILoggerService
    {
        public void Log(string message)
        {
            Analytics.TrackEvent(message);
            Debug.WriteLine(message);
        }

        public void LogException(string message)
        {
            Analytics.TrackEvent(message);
            Debug.WriteLine(message);
        }
    }
}
