/*
 * Pairs a glyph string with a caption, both one-way bindable; the compiled XAML layout draws them,
 * and this class only stores the values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconBadge : ContentView
    {
        /// <summary>
        /// A Font Awesome glyph, shown before the text.
        /// </summary>
        public static BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconBadge), default(string), BindingMode.OneWay);

        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(IconBadge), default(string), BindingMode.OneWay);

        public IconBadge()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the glyph character itself, such as CMIcons.Search, rather than an icon name.
        /// </summary>
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
