// Stand-in for Xamarin.Forms' Android platform services: main-thread dispatch, timers, sizes, device info, system styles.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Context context;
        readonly Handler handler = new Handler(Looper.MainLooper);

        public AndroidPlatformServices(Context context) => this.context = context;

        public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light here; Xamarin.Forms reads the night-mode bits of the Android configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        // Always queued, so the action runs after the current main-thread message.
        public void BeginInvokeOnMainThread(Action action) => handler.Post(action);

        public Ticker CreateTicker() => new AndroidTicker(handler);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        // Default text sizes of a phone, in device-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here; Xamarin.Forms maps a set of Android system color
        /// names to their colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        // There is no browser to hand the link to.
        public void OpenUriAction(Uri uri)
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }
            handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => (context as global::Android.App.Activity)?.Finish();

        // Native views are not measured without a screen.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    // Animation frames every 16 ms on the main thread while any animation runs.
    internal sealed class AndroidTicker : Ticker
    {
        readonly Handler handler;
        bool enabled;

        public AndroidTicker(Handler handler) => this.handler = handler;

        protected override void EnableTimer()
        {
            if (enabled)
                return;
            enabled = true;
            // Frames come from a 16 ms delayed post here, whereas Xamarin.Forms drives them from
            // an Android ValueAnimator at the display's frame rate.
            handler.PostDelayed(Frame, 16);
        }

        protected override void DisableTimer() => enabled = false;

        void Frame()
        {
            if (!enabled)
                return;
            SendSignals(-1);
            if (enabled)
                handler.PostDelayed(Frame, 16);
        }
    }

    // The app's private files, in a folder of the temp directory.
    internal sealed class AppStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "xamarin-forms-android-store");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.FromResult(true);
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    // A 1080 x 1920 phone screen at density 3.
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Portrait is fixed here; Xamarin.Forms updates the orientation as the device turns.
        /// </summary>
        public AndroidDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        /// <summary>
        /// These sizes are fixed here, whereas Xamarin.Forms reads them from the display metrics of
        /// the device.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    // The system styles Device.Styles names, for the platform's default text sizes.
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double fontSize) =>
                dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }
}
