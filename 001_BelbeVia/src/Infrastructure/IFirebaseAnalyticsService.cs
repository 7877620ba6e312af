/*
 * Wraps Firebase Analytics: logs an event with no parameters, with one named parameter or with a
 * dictionary of parameters, and sets the user id.
 */
using System.Collections.Generic;

namespace BelbeVia.Infrastructure
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);
        void LogEvent(string eventId, string paramName, string value);
        void LogEvent(string eventId, IDictionary<string, string> parameters);
        void SetUserId(string userId);
    }
}
