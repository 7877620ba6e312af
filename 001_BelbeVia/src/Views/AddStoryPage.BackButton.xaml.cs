/*
 * Takes over the hardware back button in steps: an open view in keyboardView is hidden first, then
 * a focused editor is unfocused, and only then is the status bar set black and the page left with
 * an animated Prism back navigation.
 */
using BelbeVia.Common.Services.FileWorker;
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.Properties;
using BelbeVia.Views.Bottomsheets;
using BelbeVia.Views.Popup;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using NavigationParameters = Prism.Navigation.NavigationParameters;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddStoryPage : BaseContentPage
    {
        public AddStoryPage()
        {
            InitializeComponent();

            SetSecureStatusBar(true);
        }

        protected override bool OnBackButtonPressed()
        {
            var view = keyboardView.GetCurrentView();
            // Hiding the view consumes the press, so the next press moves on to the editor or
            // navigation step.
            if (view != null)
            {
                view.HideView();
                return true;
            }

            if (editor.IsFocused)
            {
                editor.Unfocus();
            }
            else
            {
                DependencyService.Get<IDroidStatusBarService>().SetStatusBarColor(Color.Black, false);
                Prism.Navigation.Xaml.Navigation.GetNavigationService(this).GoBackAsync(new NavigationParameters
                {
                    { KnownNavigationParameters.Animated, true }
                });
            }

            // Each path returns true, so the platform's default back handling never runs.
            return true;
        }
    }
}
