// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (Android): only the Init call MainActivity makes; no renderer runs here.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
