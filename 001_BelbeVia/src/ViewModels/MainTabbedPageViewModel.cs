/*
 * Logs an analytics event each time the main tabbed page is navigated to, after the base
 * navigation handling has run.
 */
using Prism.Navigation;

namespace BelbeVia.ViewModels
{
    public class MainTabbedPageViewModel : BaseViewModel
    {
        public MainTabbedPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            //Logging page opened
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.MainApplicationScreenOpened);
        }
    }
}
