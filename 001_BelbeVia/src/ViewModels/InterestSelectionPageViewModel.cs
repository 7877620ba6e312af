/*
 * Lets the user pick interests from one InterestGroup received through navigation and writes the
 * picks back into that same group object when leaving. OnNavigatedTo exposes the group's interests
 * and name for binding. Both the save command and the back command filter the interests that have
 * IsSelected set into the group's SelectedInterests and then go back, so the selection is stored
 * whichever way the page is closed.
 */
using BelbeVia.Helpers;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using Prism.Commands;
using Prism.Navigation;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeVia.Models.Infrastructure;

namespace BelbeVia.ViewModels
{
    public class InterestSelectionPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only when the navigation parameters carry a group; both leaving paths write their
        /// selection into it.
        /// </summary>
        InterestGroup _interestGroup;

        List<Interest> _interests;
        public List<Interest> Interests
        {
            get => _interests;
            set => SetProperty(ref _interests, value);
        }

        string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public InterestSelectionPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            SaveInterestsSelection = new Command(async () => await ExecuteSaveInterestsSelection());
        }

        public ICommand SaveInterestsSelection { get; set; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The typed TryGetValue leaves Interests and Name untouched when no group was passed.
            if (parameters.TryGetValue(Parameters.Interests, out _interestGroup))
            {
                Interests = _interestGroup.Interests;
                Name = _interestGroup.Name;
            }
        }

        async Task ExecuteSaveInterestsSelection()
        {
            // IsBusy is set before the first await, so a second tap during navigation returns here
            // instead of writing and navigating twice.
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered SaveInterestsSelection");

            try
            {
                // For example, three interests with the first and third selected give a two-item
                // list.
                _interestGroup.SelectedInterests = Interests.Where(x => x.IsSelected).ToList();

                await NavigationService.GoBackAsync();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }
        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered GoBackCommand");

            try
            {

                _interestGroup.SelectedInterests = Interests.Where(x => x.IsSelected).ToList();

                await NavigationService.GoBackAsync();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
