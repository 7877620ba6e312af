/*
 * Code-behind for a XAML-compiled page whose constructor only builds its layout.
 */
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : BaseContentPage
    {

        public EventsPage()
        {
            // Creates the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
