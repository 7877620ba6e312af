// Stand-in for FFImageLoading.Forms.CachedImage: a plain Xamarin.Forms Image with the properties BelbeVia's XAML and code set.
using System.Collections.Generic;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Every property below only stores its value, so nothing here shows placeholders, downsamples,
    /// caches, rounds corners or applies transformations, as FFImageLoading's CachedImage does when
    /// it loads an image.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty DefaultSourceProperty =
            BindableProperty.Create(nameof(DefaultSource), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty DownsampleUseDipUnitsProperty =
            BindableProperty.Create(nameof(DownsampleUseDipUnits), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType), typeof(CachedImage), CacheType.All);

        public static readonly BindableProperty LoadingPriorityProperty =
            BindableProperty.Create(nameof(LoadingPriority), typeof(LoadingPriority), typeof(CachedImage), LoadingPriority.Normal);

        public static readonly BindableProperty RoundedCornerRadiusProperty =
            BindableProperty.Create(nameof(RoundedCornerRadius), typeof(double), typeof(CachedImage), 0d);

        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
                defaultValueCreator: b => new List<ITransformation>());

        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        public ImageSource DefaultSource
        {
            get => (ImageSource)GetValue(DefaultSourceProperty);
            set => SetValue(DefaultSourceProperty, value);
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public bool DownsampleUseDipUnits
        {
            get => (bool)GetValue(DownsampleUseDipUnitsProperty);
            set => SetValue(DownsampleUseDipUnitsProperty, value);
        }

        public CacheType CacheType
        {
            get => (CacheType)GetValue(CacheTypeProperty);
            set => SetValue(CacheTypeProperty, value);
        }

        public LoadingPriority LoadingPriority
        {
            get => (LoadingPriority)GetValue(LoadingPriorityProperty);
            set => SetValue(LoadingPriorityProperty, value);
        }

        public double RoundedCornerRadius
        {
            get => (double)GetValue(RoundedCornerRadiusProperty);
            set => SetValue(RoundedCornerRadiusProperty, value);
        }

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
    }
}
