/*
 * Backs a page whose layout is defined in XAML and compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage 
    {
        public ForgotPasswordPage()
        {
            // Builds the XAML layout, so named elements can be used only after this call.
            InitializeComponent();
        }
    }
}
