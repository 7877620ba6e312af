/*
 * A small badge control with two one-way bindable properties, its text and its fill colour; the
 * compiled XAML layout reads them, and the class only stores values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Badge : ContentView
    {
        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Badge), default(string), BindingMode.OneWay);

        /// <summary>
        /// Fills the badge; transparent by default, so only the outline shows.
        /// </summary>
        public static BindableProperty BadgeColorProperty =
            BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(Badge), Color.Transparent, BindingMode.OneWay);

        /// <summary>
        /// InitializeComponent builds the XAML tree; any values set in an object initializer or by
        /// bindings arrive after it.
        /// </summary>
        public Badge()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color BadgeColor
        {
            get => (Color)GetValue(BadgeColorProperty);
            set => SetValue(BadgeColorProperty, value);
        }
    }
}
