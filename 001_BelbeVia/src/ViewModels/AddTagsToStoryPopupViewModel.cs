/*
 * Drives a two-level tag picker popup: a list of interest groups and, after one is tapped, the
 * interests inside that group. On navigation it reads previously chosen interest ids and a
 * challenge flag, then loads the groups in the background and pre-marks the matching interests.
 * GroupsView decides what going back does. From the interests view it folds the choices into the
 * group and returns to the groups view. From the groups view it closes the popup, passing back
 * every selected Interest object.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;
using System.Collections.Generic;
using BelbeVia.Extensions;

namespace BelbeVia.ViewModels
{
    public class AddTagsToStoryPopupViewModel : BaseViewModel
    {
        readonly ITagsService _tagsService;
        List<InterestGroup> _interestGroups;
        List<Interest> _interests;
        InterestGroup _selectedGroup;
        /// <summary>
        /// Ids of interests chosen before the popup opened; LoadData matches them against
        /// Interest.Id.
        /// </summary>
        List<int> _alreadySelectedInterests;
        bool _isChallenge;

        /// <summary>
        /// True while the group list is shown, false while one group's interests are shown; the
        /// popup starts in the groups view.
        /// </summary>
        bool _groupsView = true;

        public AddTagsToStoryPopupViewModel(INavigationService navigationService, ITagsService tagsService) : base(navigationService)
        {
            _tagsService = tagsService;

            OpenInterestsSelectionCommand = new Command<InterestGroup>((interestGroup) =>
            {
                ExecuteOpenInterestsSelectionCommand(interestGroup);
            });
        }

        public ICommand OpenInterestsSelectionCommand { get; }

        public List<InterestGroup> InterestGroups
        {
            get => _interestGroups;
            set => SetProperty(ref _interestGroups, value);
        }

        public InterestGroup SelectedGroup
        {
            get => _selectedGroup;
            set => SetProperty(ref _selectedGroup, value);
        }

        public List<Interest> Interests
        {
            get => _interests;
            set => SetProperty(ref _interests, value);
        }

        public bool GroupsView
        {
            get => _groupsView;
            set => SetProperty(ref _groupsView, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            parameters.TryGetValue(Parameters.Interests, out _alreadySelectedInterests);
            parameters.TryGetValue(Parameters.Challenge, out _isChallenge);
            // Loading is not awaited, so InterestGroups stays null until it finishes; the back
            // command handles that case by closing with no parameters.
            LoadData().FireAndForget();
        }

        async Task LoadData()
        {
            try
            {
                var result = await _tagsService.GetTags();
                // Challenge popups keep groups flagged ForContentSearch, and story popups keep
                // those flagged ForStorySearch.
                result.Data = result.Data.Where(x => _isChallenge ? x.ForContentSearch : x.ForStorySearch).ToList();
                var lastGroup = result.Data.LastOrDefault();
                if (lastGroup != null)
                {
                    // Only the final group left after filtering gets IsLastItem.
                    lastGroup.IsLastItem = true;
                }
                if (_alreadySelectedInterests != null && _alreadySelectedInterests.Any())
                {
                    result.Data.ForEach(x =>
                    {
                       x.Interests
                        .Where(y => _alreadySelectedInterests.Contains(y.Id))
                        .ToList()
                        .ForEach(y => y.IsSelected = true);

                        // SelectedInterests is rebuilt from IsSelected so it matches the
                        // pre-marked interests; with no prior ids this step is skipped and each
                        // group keeps SelectedInterests as the service returned it.
                        x.SelectedInterests = x.Interests.Where(y => y.IsSelected).ToList(); 
                    });
                }

                InterestGroups = result.Data;
                
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy) { return; }
            IsBusy = true;
            App.Logger.Log("Triggered GoBackCommand");

            try
            {
                if (GroupsView)
                {
                    if (InterestGroups == null)
                    {
                        await NavigationService.GoBackAsync();
                        return;
                    }
                    var parameters = new NavigationParameters();
                    // Flattens the SelectedInterests of every group into one list; null or empty
                    // lists add nothing, so with nothing selected an empty list is passed back.
                    parameters.Add(Parameters.Interests,
                        InterestGroups
                            .Where(x => x.SelectedInterests != null && x.SelectedInterests.Any())
                            .SelectMany(x => x.SelectedInterests).ToList());
                    await NavigationService.GoBackAsync(parameters);
                    return;
                }

                // Interests refers to the group's own list, so the IsSelected toggles are already
                // on the group; this only recomputes its SelectedInterests before switching back
                // to the groups view.
                SelectedGroup.SelectedInterests = Interests.Where(x => x.IsSelected).ToList();
                GroupsView = true;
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

        void ExecuteOpenInterestsSelectionCommand(InterestGroup interestGroup)
        {
            if (IsBusy) { return; }
            IsBusy = true;
            App.Logger.Log("Triggered OpenInterestsSelectionCommand");

            try
            {
                SelectedGroup = interestGroup;
                // The group's list itself is assigned, not a copy, so selections made in this view
                // change the group's Interest objects directly.
                Interests = interestGroup.Interests;
                GroupsView = false;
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
