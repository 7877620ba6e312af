// Stand-in for Microsoft.AppCenter.Analytics: tracked events are kept in memory.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        // Every event tracked, oldest first.
        public static List<(string Name, IDictionary<string, string> Properties)> Events { get; } =
            new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events) Events.Add((name, properties));
        }
    }
}
