/*
 * Builds the login page from compiled XAML, sets its logo and background images, and blocks back
 * navigation.
 */
namespace BelbeVia.Views
{
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginPage : global::Xamarin.Forms.ContentPage
    {
        
        public LoginPage()
        {
            // Must run first, because it creates the image and bgImg elements.
            this.InitializeComponent();

            image.Source = ImageSource.FromFile("mm_secondary_logo_white");
            bgImg.Source = ImageSource.FromFile("mmImage");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page stays open.
            return true;
        }
    }
}
