// Stand-in for Raygun4Xamarin.Forms' RaygunClient: reports are kept in memory and written to stderr; nothing goes over the network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Raygun4Xamarin.Forms
{
    public class RaygunClient
    {
        public static RaygunClient Current { get; } = new RaygunClient();

        // Reports stay on this machine, so the API key is not needed; the one client is returned.
        public static RaygunClient Init(string apiKey) => Current;

        // Every report sent, oldest first.
        public List<(Exception Exception, IList<string> Tags, IDictionary<string, object> CustomData)> Sent { get; } =
            new List<(Exception, IList<string>, IDictionary<string, object>)>();

        public void Send(Exception exception, IList<string> tags, IDictionary<string, object> customData)
        {
            lock (Sent) Sent.Add((exception, tags, customData));
            var data = customData == null ? "" : " " + string.Join(", ", customData.Select(p => $"{p.Key}={p.Value}"));
            Console.Error.WriteLine($"[Raygun]{data}{Environment.NewLine}{exception}");
        }
    }
}
