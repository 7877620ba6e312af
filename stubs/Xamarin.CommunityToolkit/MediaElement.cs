// Stand-in for Xamarin.CommunityToolkit.UI.Views.MediaElement: a plain view holding what AddStoryPage sets; no player or picture
// runs here. When its Source is set to a local video file, it reads the video's length from the file with TagLibSharp (an MP4's
// moov/mvhd box) and raises MediaOpened, as the real element does once the media is loaded.
using System;
using System.IO;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), propertyChanged: (b, o, n) => ((MediaElement)b).Open());

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        public static readonly BindableProperty IsLoopingProperty =
            BindableProperty.Create(nameof(IsLooping), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);

        public MediaSource Source
        {
            get => (MediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool IsLooping
        {
            get => (bool)GetValue(IsLoopingProperty);
            set => SetValue(IsLoopingProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public TimeSpan? Duration { get; private set; }

        public event EventHandler MediaOpened;

        void Open()
        {
            Duration = null;
            if (!File.Exists(Source?.Path))
                return;
            try
            {
                using (var file = TagLib.File.Create(Source.Path))
                    Duration = file.Properties.Duration;
            }
            catch (Exception e) when (e is TagLib.CorruptFileException || e is TagLib.UnsupportedFormatException)
            {
                return;
            }
            MediaOpened?.Invoke(this, EventArgs.Empty);
        }
    }
}
