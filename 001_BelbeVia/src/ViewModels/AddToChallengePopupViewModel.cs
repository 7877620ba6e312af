/*
 * Lets the user pick a challenge from either their own challenges or all challenges, paging each
 * list from the challenges service ten items at a time. On navigation it creates the two filters,
 * then loads page one of all challenges and page one of the user's challenges in turn, and shows
 * the user's list. Each list keeps its own page counter and total. ShownChallenges is a copy of
 * whichever list the selected filter points at. Later pages are appended to the backing list and,
 * when that filter is active, to ShownChallenges. Tapping a challenge closes the popup and hands
 * it back as a navigation parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;
using System.Collections.Generic;
using BelbeVia.Extensions;

namespace BelbeVia.ViewModels
{
    public class AddToChallengePopupViewModel : BaseViewModel
    {
        IChallengesService _challengesService;

        List<Filter> _filters;

        List<Challenge> _challenges;
        List<Challenge> _myChallenges;
        ObservableCollection<Challenge> _shownChallenges;

        /// <summary>
        /// Set while a load-more request runs, so repeated triggers do not start overlapping page
        /// loads.
        /// </summary>
        bool _loadMoreInProgress;
        /// <summary>
        /// 1 when My Challenges is shown, 2 when All Challenges is; it stays 0 until LoadData
        /// applies the first filter.
        /// </summary>
        int _selectedIndex;
        /// <summary>
        /// Page counters hold how many pages have loaded successfully for each list; the totals are
        /// the item counts the service last reported.
        /// </summary>
        int _currentPage, _myCurrentPage, _myChallengesTotal, _challengesTotal;

        public AddToChallengePopupViewModel(INavigationService navigationService, IChallengesService challengesService) : base(
            navigationService)
        {
            _challengesService = challengesService;

            FilterSelectedCommand = new Command<int>((id) =>
            {
                ExecuteSelectedFilterCommand(id);
            });

            ChallengeSelectedCommand = new Command<Challenge>(async (challenge) =>
            {
                await ExecuteChallengeSelectedCommand(challenge);
            });

            LoadMoreCommand = new Command(async () =>
            {
                await ExecuteLoadMoreCommand();
            });
        }

        public ICommand FilterSelectedCommand { get; }

        public ICommand ChallengeSelectedCommand { get; }

        public ICommand LoadMoreCommand { get; }

        public List<Filter> Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value);
        }

        public List<Challenge> Challenges
        {
            get => _challenges;
            set => SetProperty(ref _challenges, value);
        }

        public List<Challenge> MyChallenges
        {
            get => _myChallenges;
            set => SetProperty(ref _myChallenges, value);
        }

        public ObservableCollection<Challenge> ShownChallenges
        {
            get => _shownChallenges;
            set => SetProperty(ref _shownChallenges, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Filters = new List<Filter>()
            {
                new Filter()
                {
                    // These ids are the values ExecuteSelectedFilterCommand checks; the first
                    // filter starts selected, matching the filter LoadData applies.
                    Id = 1,
                    Name = "My Challenges",
                    IsSelected = true
                },
                new Filter()
                {
                    Id = 2,
                    Name = "All Challenges",
                    IsSelected = false
                }
            };

            LoadData().FireAndForget();
        }

        async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // The two loads run one after the other, and the filter is applied only after
                // both, so ShownChallenges is built from whatever loaded.
                await LoadChallenges();
                await LoadMyChallengesData();

                ExecuteSelectedFilterCommand(1);
            }
            catch (Exception e)
            {
                ErrorLoadingData = true;
                e.Log();
            }
            finally
            {
                ShowLoader = false;
            }
        }

        async Task LoadChallenges()
        {
            try
            {
                // Requests the page after the last loaded one; the counter advances only on a
                // successful response, so a failed call retries the same page next time.
                var result = await _challengesService.GetChallenges(null, "Newest", _currentPage + 1, 10, false, "");
                if (result == null || result.IsRequestSuccessful == false)
                {
                    return;
                }

                _currentPage++;

                _challengesTotal = result.Data.Total;

                result.Data.Results.ForEach(x =>
                {
                    // Badge priority is Completed, then Skipped, then Accepted, else Not
                    // participating; for example, a challenge both accepted and completed shows
                    // Completed.
                    x.BadgeText = x.CompletedByUser ? "Completed" : x.SkippedByUser ? "Skipped" : x.AcceptedByUser ? "Accepted" : "Not participating";
                });

                // Page one replaces the list outright. Later pages are appended and, because
                // ShownChallenges is a separate copy, are also pushed into it when this filter is
                // on screen.
                if (_currentPage == 1)
                {
                    Challenges = result.Data.Results;
                }
                else
                {
                    Challenges.AddRange(result.Data.Results);
                    if (_selectedIndex == 2)
                    {
                        foreach (var challenge in result.Data.Results)
                        {
                            ShownChallenges.Add(challenge);
                        }
                    }
                }

                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        async Task LoadMyChallengesData()
        {
            try
            {
                // Same request as LoadChallenges, except that the boolean argument is true and the
                // user's own page counter is used.
                var result = await _challengesService.GetChallenges(null, "Newest", _myCurrentPage + 1, 10, true, "");
                if (result == null || result.IsRequestSuccessful == false)
                {
                    return;
                }

                _myCurrentPage++;
                _myChallengesTotal = result.Data.Total;
                
                result.Data.Results.ForEach(x =>
                {
                    x.BadgeText = x.CompletedByUser ? "Completed" : x.SkippedByUser ? "Skipped" : x.AcceptedByUser ? "Accepted" : "Not participating";
                });

                if (_myCurrentPage == 1)
                {
                    MyChallenges = result.Data.Results;
                }
                else
                {
                    MyChallenges.AddRange(result.Data.Results);
                    if (_selectedIndex == 1)
                    {
                        foreach (var challenge in result.Data.Results)
                        {
                            ShownChallenges.Add(challenge);
                        }
                    }
                }

                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        void ExecuteSelectedFilterCommand(int id)
        {
            if (id == 1)
            {
                _selectedIndex = 1;
                // A new collection is built each time, so switching filters shows everything
                // loaded so far for that list; a list that never loaded shows empty.
                ShownChallenges = new ObservableCollection<Challenge>(MyChallenges ?? new List<Challenge>());
            }
            else if (id == 2)
            {
                _selectedIndex = 2;
                ShownChallenges = new ObservableCollection<Challenge>(Challenges ?? new List<Challenge>());
            }
        }

        async Task ExecuteChallengeSelectedCommand(Challenge challenge)
        {
            if (IsBusy) { return; }
            IsBusy = true;
            App.Logger.Log("Triggered ChallengeSelectedCommand");

            try
            {
                var parameters = new NavigationParameters();
                // The chosen challenge travels back to the previous page under
                // Parameters.Challenge.
                parameters.Add(Parameters.Challenge, challenge);
                await NavigationService.GoBackAsync(parameters);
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

        async Task ExecuteLoadMoreCommand()
        {
            if (_loadMoreInProgress) return;
            _loadMoreInProgress = true;
            try
            {
                // Only the active list pages further, and only while the reported total exceeds
                // what is held. With a total of 23 and 20 loaded, page 3 is fetched, bringing the
                // count to 23, and further calls then do nothing.
                if (_selectedIndex == 2)
                {
                    if(_challengesTotal > Challenges.Count)
                        await LoadChallenges();
                }
                else if (_myChallengesTotal > MyChallenges.Count)
                {
                    await LoadMyChallengesData();
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                _loadMoreInProgress = false;
            }
        }
    }
}
