/*
 * Drives the tab that lists further pages and routes the user to them. Initialize fills Items with
 * an Organizations entry and a Profile entry and subscribes to ShowMenuEvent. When that event is
 * published, the navigation stack unwinds to its root. Three commands navigate to named pages,
 * pass on the parameters supplied by the binding, and share the IsBusy flag.
 */
using BelbeVia.Events;
using BelbeVia.Helpers;
using BelbeVia.Models.Ui;
using Prism.Events;
using Prism.Navigation;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class MorePageViewModel : BaseTabbedViewModel
    {
        #region Private properties
        /// <summary>
        /// Kept so Initialize can subscribe to ShowMenuEvent.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private List<PageModel> _items;
        #endregion

        #region Public properties
        public ICommand NavigateToProfilePage { get; }
        public ICommand NavigateToOrganizationsPage { get; }
        public ICommand NavigateToStoriesPage { get; }

        public List<PageModel> Items { get => _items; set => SetProperty(ref _items, value); }
        #endregion

        #region Ctor
        public MorePageViewModel(INavigationService navigationService,
            IEventAggregator eventAggregator) : base(navigationService)
        {
            _eventAggregator = eventAggregator;

            // Each command takes its NavigationParameters from the binding and passes them to the
            // target page unchanged.
            NavigateToProfilePage = new Command<NavigationParameters>(async (p) => await ExecuteNavigateToProfilePage(p));
            NavigateToOrganizationsPage = new Command<NavigationParameters>(async (p) => await ExecuteNavigateToOrganizationsPage(p));
            NavigateToStoriesPage = new Command<NavigationParameters>(async (p) => await ExecuteNavigateToStoriesPage(p));
        }
        #endregion

        #region Overrides
        public override void Initialize(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            ShowLoader = true;

            // The bool payload is ignored by ReturnToSelection, so any publish of this event
            // returns navigation to the root page.
            _eventAggregator.GetEvent<ShowMenuEvent>().Subscribe(ReturnToSelection);

            Items = new List<PageModel>
            {
                new PageModel
                {
                    Id = 1,
                    Name = "Organizations",
                    Icon = "\uf1ad"
                },
                new PageModel
                {
                    Id = 1,
                    Name = "Profile",
                    Icon = "\uf007",
                }
            };
        }
        #endregion

        #region Private helpers
        private async Task ExecuteNavigateToProfilePage(NavigationParameters p)
        {
            // Ignores a new navigation request while one of these commands is still running.
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered NavigateToProfilePage");

            try
            {
                // The page is chosen by its registered name string, so renaming the page
                // registration requires changing this literal.
                await NavigationService.NavigateAsync("ProfilePage", p);
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteNavigateToOrganizationsPage(NavigationParameters p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered NavigateToOrganizationsPage");

            try
            {
                await NavigationService.NavigateAsync("OrganizationsPage", p);
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteNavigateToStoriesPage(NavigationParameters p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered NavigateToOrganizationsPage");

            try
            {
                await NavigationService.NavigateAsync("StoriesPage", p);
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The subscription expects a void handler, hence async void. A caller cannot observe
        /// failures, so they are caught and logged here.
        /// </summary>
        private async void ReturnToSelection(bool x)
        {
            try
            {
                // Pops every page above the root, whatever page the user is on.
                await NavigationService.GoBackToRootAsync();
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
        #endregion
    }
}
