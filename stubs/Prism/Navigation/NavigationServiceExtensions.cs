// Stand-in for the INavigationService extensions of Prism.Forms (TabbedPages) and Prism.Plugin.Popups.
using System;
using System.Threading.Tasks;
using Prism.Ioc;

namespace Prism.Navigation
{
    public static class PopupNavigationServiceExtensions
    {
        // Closes every open popup; the page under them gets OnNavigatedTo with these parameters.
        public static Task<INavigationResult> ClearPopupStackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool animated = true) =>
            Service(navigationService).ClearPopupStackAsync(parameters, animated);

        internal static PageNavigationService Service(INavigationService navigationService) =>
            navigationService as PageNavigationService ?? throw new ArgumentException("Not a Prism page navigation service.", nameof(navigationService));
    }
}

namespace Prism.Navigation.TabbedPages
{
    public static class INavigationServiceExtensions
    {
        // Selects the tab (or the navigation page whose root is) the page registered under this name.
        public static Task<INavigationResult> SelectTabAsync(this INavigationService navigationService, string name) =>
            Task.FromResult(PopupNavigationServiceExtensions.Service(navigationService).SelectTab(name));
    }
}

namespace Prism.Plugin.Popups
{
    public static class PopupRegistrationExtensions
    {
        // PopupPages are then shown on Rg.Plugins.Popup's stack instead of being pushed as pages.
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
        {
            ((UnityContainerExtension)containerRegistry).PopupNavigation = true;
            return containerRegistry;
        }
    }
}
