// Stand-in for FFImageLoading.Transformations.CircleTransformation: a CachedImage transformation with the BorderSize BelbeVia's XAML sets.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public double BorderSize { get; set; }
    }
}
