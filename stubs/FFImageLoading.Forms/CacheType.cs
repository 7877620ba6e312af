// Stand-in for FFImageLoading.Cache.CacheType: the values BelbeVia's XAML sets on CachedImage.CacheType.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All,
        None
    }
}
