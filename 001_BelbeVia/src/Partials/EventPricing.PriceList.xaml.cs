/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPricing : ContentView
    {
        public EventPricing()
        {
            // Builds the view from its XAML; named child elements exist only after this call.
            InitializeComponent();
        }
    }
}
