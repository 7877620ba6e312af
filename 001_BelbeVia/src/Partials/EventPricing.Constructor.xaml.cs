/*
 * Creates a Xamarin.Forms content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPricing : ContentView
    {
        #region public constructors
        public EventPricing()
        {
            // Builds the XAML-defined children; named elements stay null until this runs.
            InitializeComponent();
        }
        #endregion
    }
    
}
