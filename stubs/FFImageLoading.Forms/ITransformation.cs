// Stand-in for FFImageLoading.Work.ITransformation: the item type of CachedImage.Transformations.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
