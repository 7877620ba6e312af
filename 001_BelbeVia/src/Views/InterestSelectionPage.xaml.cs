/*
 * Code-behind that builds the page from its compiled XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestSelectionPage
    {
        public InterestSelectionPage()
        {
            // Without this call, none of the XAML-defined content is created.
            InitializeComponent();
        }
    }
}
