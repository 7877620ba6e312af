// Stand-in for FFImageLoading.Work.LoadingPriority: the default and the value BelbeVia's XAML sets.
namespace FFImageLoading.Work
{
    public enum LoadingPriority
    {
        Normal,
        High
    }
}
