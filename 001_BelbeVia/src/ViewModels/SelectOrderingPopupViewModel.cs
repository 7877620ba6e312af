/*
 * Shows five fixed result orderings in a popup, marks the one currently in use, and hands the
 * user's choice back to the page that opened it. Initialize reads the current ordering from the
 * navigation parameters under Parameters.SelectedOrdering. SelectOrderingCommand goes back with
 * the tapped string under that same key, and CancelCommand goes back with no parameters. Both
 * commands share the IsBusy flag, so a tap that arrives while a navigation is running is ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class SelectOrderingPopupViewModel : BaseViewModel,
                                                IInitialize
    {
        private List<OrderingOptions> _sortOptions;

        public SelectOrderingPopupViewModel(INavigationService navigationService) : base(navigationService)
        {
            CancelCommand = new Command(async () => await ExecuteCancelCommand());
            // The string is the command parameter from the tapped item. It is passed back
            // unchanged and is not checked against the five option texts.
            SelectOrderingCommand = new Command<string>(async selectedOrdering => await ExecuteSelectOrderingCommand(selectedOrdering));
        }
        
        public ICommand CancelCommand { get; }

        public ICommand SelectOrderingCommand { get; }

        public List<OrderingOptions> SortOptions
        {
            get => _sortOptions;
            set => SetProperty(ref _sortOptions, value);
        }
        
        public void Initialize(INavigationParameters parameters)
        {
            parameters.TryGetValue(Parameters.SelectedOrdering, out string selectedOrdering);
            
            // Matching uses exact, case-sensitive string equality, and the five texts are
            // distinct, so at most one option is marked. A value of "Newest" marks the second
            // entry, while "newest" or any other text leaves all five unselected.
            SortOptions = new List<OrderingOptions>
            {
                new OrderingOptions {Text = "Relevant", IsSelected = selectedOrdering == "Relevant"},
                new OrderingOptions {Text = "Newest", IsSelected = selectedOrdering == "Newest"},
                new OrderingOptions {Text = "Oldest", IsSelected = selectedOrdering == "Oldest"},
                new OrderingOptions {Text = "Popular", IsSelected = selectedOrdering == "Popular"},
                new OrderingOptions {Text = "Alphabetical", IsSelected = selectedOrdering == "Alphabetical"}
            };
        }
        
        /// <summary>
        /// Going back without parameters means the caller receives no SelectedOrdering entry.
        /// </summary>
        private async Task ExecuteCancelCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered CancelCommand");

            try
            {
                await NavigationService.GoBackAsync();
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
        
        private async Task ExecuteSelectOrderingCommand(string selectedOrdering)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered SelectOrderingCommand");
            
            try
            {
                var navigationParams = new NavigationParameters
                {
                    { Parameters.SelectedOrdering, selectedOrdering }
                };
                
                // A failure here is only logged. The finally block clears IsBusy so that the popup
                // can still be used after a failed navigation.
                await NavigationService.GoBackAsync(navigationParams);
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
    }
}
