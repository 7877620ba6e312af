// Stand-in for Xamarin.CommunityToolkit.UI.Views.MediaSource: the media path or address a MediaElement is given; a bound string converts to it.

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaSource
    {
        MediaSource(string path) => Path = path;

        public string Path { get; }

        public override string ToString() => Path;

        public static implicit operator MediaSource(string source) => source == null ? null : new MediaSource(source);
    }
}
