/*
 * Page code-behind that loads its compiled XAML layout and, on Android only, hides the comment
 * grid once during construction.
 */
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Localization.Application;
using BelbeVia.Services.ApiClientService;
using BelbeVia.Services.DataManagerService;
using BelbeVia.ViewModels.Discussion;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscussionDetails : BaseContentPage
    {
        public DiscussionDetails()
        {
            // Must run first, because it assigns the XAML-named fields such as commentGrid, which
            // are null before this call.
            InitializeComponent();

            if(Device.RuntimePlatform == Device.Android)
            {
                commentGrid.IsVisible = false;
            }
        }
    }
    
}
