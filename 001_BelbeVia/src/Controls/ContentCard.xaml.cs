/*
 * A card view that exposes a name, a view count and an image as bindable properties, so each can
 * be set or bound from XAML and read through a plain property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentCard : ContentView
    {
        public ContentCard()
        {
            // Loads this control's compiled XAML; its child elements exist only after this call.
            InitializeComponent();
        }

        public string Name
        {
            // These wrappers go through GetValue and SetValue rather than a field, so bindings and
            // styles see each change.
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public int Views
        {
            get { return (int)GetValue(ViewsProperty); }
            set { SetValue(ViewsProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Two-way mode sends changes made on the card back to a bound source property.
        /// </summary>
        public static BindableProperty ImageProperty =
            BindableProperty.Create(
                "Image",
                typeof(ImageSource),
                typeof(ContentCard),
                null,
                BindingMode.TwoWay);

        public static BindableProperty ViewsProperty =
            BindableProperty.Create(
                "Views",
                typeof(int),
                typeof(ContentCard),
                null,
                BindingMode.TwoWay);

        public static BindableProperty NameProperty =
            BindableProperty.Create(
                "Name",
                typeof(string),
                typeof(ContentCard),
                null,
                BindingMode.TwoWay);
    }
}
