/*
 * Shows the user's profile interests as groups and lets them drill into one group, change
 * selections and save. LoadData fetches the tags and the user profile at the same time and keeps
 * only the profile tags. It marks the user's current tags as selected and publishes the groups.
 * GroupsView switches between the group list and the interests of SelectedGroup, and back
 * navigation in the second mode copies the selections into that group. SaveCommand sends one tag
 * set for each group with selections, and every command is guarded by the shared IsBusy flag.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Resources;
using Prism.Navigation;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class ManageInterestsPopupViewModel : BaseViewModel
    {
        #region Private variables
        private readonly Infrastructure.IToastService _toastService;
        private readonly Interfaces.IAccountService _accountService;
        private readonly Interfaces.ITagsService _tagsService;

        /// <summary>
        /// Holds the interest list of the group currently open in the selection view.
        /// </summary>
        private List<Models.Ui.InterestGroup> _interestGroups;
        private List<Models.Ui.Interest> _interests;
        /// <summary>
        /// Receives the rebuilt SelectedInterests when the user goes back from the selection view.
        /// </summary>
        private Models.Ui.InterestGroup _selectedGroup;

        /// <summary>
        /// Starts true so the popup opens on the group list.
        /// </summary>
        private bool _groupsView = true;
        #endregion

        #region Public properties
        public ICommand SaveCommand { get; }
        public ICommand ExitCommand { get; }
        public ICommand OpenInterestsSelectionCommand { get; }

        public List<Models.Ui.InterestGroup> InterestGroups { get => _interestGroups; set => SetProperty(ref _interestGroups, value); }
        public Models.Ui.InterestGroup SelectedGroup { get => _selectedGroup; set => SetProperty(ref _selectedGroup, value); }
        public List<Models.Ui.Interest> Interests { get => _interests; set => SetProperty(ref _interests, value); }

        public bool GroupsView { get => _groupsView; set => SetProperty(ref _groupsView, value); }
        #endregion

        #region Ctor
        public ManageInterestsPopupViewModel(INavigationService navigationService, Interfaces.IAccountService accountService,
            Infrastructure.IToastService toastService, Interfaces.ITagsService tagsService)
                : base(navigationService)
        {
            _toastService = toastService;
            _accountService = accountService;
            _tagsService = tagsService;

            SaveCommand = new Command(async () => await ExecuteSaveCommand());
            ExitCommand = new Command(async () => await ExecuteExitCommand());
            OpenInterestsSelectionCommand = new Command<Models.Ui.InterestGroup>(async (interestGroup) => await ExecuteOpenInterestsSelectionCommand(interestGroup));
        }
        #endregion

        #region Overrides
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Loading is not awaited, so navigation finishes first and the list appears later,
            // when InterestGroups is assigned.
            LoadData().FireAndForget();
        }
        #endregion

        #region Private helpers
        private async Task LoadData()
        {
            try
            {
                #region Get tags, select interests
                // Both requests are started before either is awaited, so they run at the same
                // time.
                var tagsTask = _tagsService.GetTags();
                var userProfileTask = _accountService.GetUserProfile();

                var tagsResult = await tagsTask;
                var userProfileResult = await userProfileTask;

                // If either request fails, the popup closes instead of showing partial data.
                if (!tagsResult.IsRequestSuccessful || !userProfileResult.IsRequestSuccessful)
                {
                    await NavigationService.GoBackAsync();
                    return;
                }

                // Show just tags for profile page
                tagsResult.Data = tagsResult.Data.Where(x => x.ForUserProfile).ToList();

                // Set last item to be able to hide seperator
                tagsResult.Data.LastOrDefault().IsLastItem = true;

                // Mark selected interests in each group
                tagsResult.Data.ForEach(x =>
                {
                    // Marks an interest when its Id is in the profile's TagIds; for example,
                    // TagIds {3, 7} and a group with interests 3 and 5 select 3 only, so
                    // SelectedInterests becomes [3].
                    x.Interests.Where(y => userProfileResult.Data.TagIds.Contains(y.Id))
                    .ToList().ForEach(y => { y.IsSelected = true; });

                    // Selected items
                    x.SelectedInterests = x.Interests.Where(y => y.IsSelected).ToList();
                });

                // Assigned only after every group is filtered and marked, so the bound view gets
                // complete data.
                InterestGroups = tagsResult.Data;
                #endregion
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        private async Task ExecuteSaveCommand()
        {
            // Drops a tap that arrives while another command of this view model is still running.
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered SaveCommand");

            try
            {
                #region Save tags
                ShowLoading = true;

                // Groups with null or empty selections are skipped; a group with Id 2 and selected
                // interests 4 and 9 becomes TagSetId 2, TagIds [4, 9]. The payload reads
                // SelectedInterests, so selections in an open group count only after going back
                // has copied them.
                var tagsSets = InterestGroups.Where(x => x.SelectedInterests != null && x.SelectedInterests.Any())
                    .Select(x =>
                        {
                            return new Models.Api.TagSetDto
                            {
                                TagSetId = x.Id,
                                TagIds = x.SelectedInterests.Select(y => y.Id).ToArray()
                            };
                        }).ToList();

                var response = await _tagsService.UpdateUserTags(tagsSets);
                // On failure, a toast is shown and the popup stays open; finally still clears the
                // busy and loading flags.
                if (!response)
                {
                    _toastService.ShowToast(ToastType.Error, Localization.ErrorString, "Error updating user tags!");
                    return;
                }

                await NavigationService.GoBackAsync();
                #endregion
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Back has two meanings: in group view it closes the popup, and in selection view it
        /// returns to the group list.
        /// </summary>
        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered GoBackCommand");

            try
            {
                #region Go back
                if (GroupsView)
                {
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // Interests is the same list as the group's Interests, so the IsSelected flags
                    // toggled in the view are collected here.
                    SelectedGroup.SelectedInterests = Interests.Where(x => x.IsSelected).ToList();
                    GroupsView = true;
                }
                #endregion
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

        private async Task ExecuteExitCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered ExitCommand");

            try
            {
                // Exit closes every popup on the stack, unlike back, which leaves one level.
                await NavigationService.ClearPopupStackAsync();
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

        private async Task ExecuteOpenInterestsSelectionCommand(Models.Ui.InterestGroup interestGroup)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered OpenInterestsSelectionCommand");

            try
            {
                #region Open selection page
                SelectedGroup = interestGroup;
                // Shares the group's own list rather than a copy, so toggling an item changes that
                // group's interest objects directly.
                Interests = interestGroup.Interests;
                GroupsView = false;
                #endregion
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
        #endregion
    }
}
