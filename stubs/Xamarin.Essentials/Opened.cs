// Stand-in for Xamarin.Essentials' Browser, Launcher, Share and PhoneDialer: with no device, what would be opened is recorded in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only SystemPreferred exists here; the Xamarin.Essentials enum also has External.
    /// </summary>
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        // The URLs opened, oldest first.
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            Recorder.Add(Opened, "Browser", uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        // The URIs opened, oldest first.
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(string uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            Recorder.Add(Opened, "Launcher", uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            return OpenAsync(uri.OriginalString);
        }
    }

    /// <summary>
    /// Only Title and Uri are kept here; the Xamarin.Essentials request also carries Text and
    /// Subject.
    /// </summary>
    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        // The share requests made, oldest first.
        public static List<ShareTextRequest> Opened { get; } = new List<ShareTextRequest>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            Recorder.Add(Opened, "Share", request, $"{request.Title}: {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        // The numbers dialled, oldest first.
        public static List<string> Opened { get; } = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Recorder.Add(Opened, "PhoneDialer", number);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    static class Recorder
    {
        public static void Add<T>(List<T> list, string what, T item, string text = null)
        {
            lock (list) list.Add(item);
            Console.Error.WriteLine($"[{what}] {text ?? item?.ToString()}");
        }
    }
}
