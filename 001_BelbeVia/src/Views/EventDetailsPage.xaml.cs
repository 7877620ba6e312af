/*
 * Xamarin.Forms page whose layout comes entirely from its XAML, compiled at build time.
 */
using BelbeVia.ViewModels;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailsPage : BaseContentPage
    {
        public EventDetailsPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
