/*
 * Code-behind for a challenges list page that scrolls, pages and focuses its list and search box
 * in response to events. The constructor subscribes ScrollListToTop to the app-wide
 * SelectingChallengeTab event, and Destroy removes that subscription, so the two calls must stay
 * paired. Item appearances near the list's end ask the view model to load more items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BelbeVia.Events;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChallengesPage : BaseContentPage, Prism.Navigation.IDestructible
    {
        public ChallengesPage()
        {
            InitializeComponent();

            PrismApplicationBase.Current.Container.Resolve<IEventAggregator>()
                .GetEvent<SelectingChallengeTab>()
                .Subscribe(ScrollListToTop);
        }

        private void ScrollListToTop(ChallengeStatsTapped model)
        {
            // Scrolling touches the list, so it is queued on the main thread whatever thread
            // publishes the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android invokes the list's ScrollToTop delegate if one is set; other
                    // platforms scroll to the first shown challenge.
                    list.ScrollToTop?.Invoke(this, null);
                }
                else if (this.BindingContext is ChallengesPageViewModel vm &&
                         vm.ShownChallenges.Any())
                {
                    list.ScrollTo(vm.ShownChallenges.First(), ScrollToPosition.End, true);
                }
            });
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var index = e.ItemIndex;

            // With 20 items, indices 17 to 19 pass the check, so each of the last three appearing
            // rows runs LoadMoreCommand.
            if ((sender as Xamarin.Forms.ListView).ItemsSource is ObservableCollection<Challenge> items && index > (items.Count - 4))
            {
                (this.BindingContext as ChallengesPageViewModel).LoadMoreCommand?.Execute(null);
            }
        }

        private void ToggleSearchTapped(object sender, EventArgs e)
        {
            if (this.BindingContext is ChallengesPageViewModel vm)
            {
                if (vm.IsSearchOn)
                {
                    searchEntry.Focus();
                }
                else
                {
                    searchEntry.Unfocus();
                    searchEntry.IsEnabled = false;
                    searchEntry.IsEnabled = true;
                }
            }
        }

        public void Destroy()
        {
            // Unsubscribing with the same method that was subscribed stops the event from reaching
            // this page.
            PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<SelectingChallengeTab>().Unsubscribe(ScrollListToTop);
        }
    }
}
