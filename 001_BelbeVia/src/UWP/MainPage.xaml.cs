using Xamarin.Forms;
using Xamarin.Forms.Platform.UWP;

namespace BelbeVia.UWP
{
    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class MainPage
    {
        public MainPage()
        {
            // The loading page is set in the initializer, so it is assigned before LoadApplication
            // starts the shared app.
            LoadApplication(new MainApp(){ LoadingPage = new Loading() });
        }
    }
}
