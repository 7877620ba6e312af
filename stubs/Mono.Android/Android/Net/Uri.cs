// Stand-in for Android.Net.Uri: a parsed URI string.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string uriString;

        Uri(string uriString) => this.uriString = uriString;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}
