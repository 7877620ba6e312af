// Stand-in for Microsoft.AppCenter.Crashes: tracked errors are kept in memory and written to stderr.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        // Every error tracked, oldest first.
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void TrackError(Exception exception)
        {
            lock (Errors) Errors.Add(exception);
            Console.Error.WriteLine($"[Crashes] {exception}");
        }
    }
}
