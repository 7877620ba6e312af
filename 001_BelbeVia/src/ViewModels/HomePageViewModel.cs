/*
 * Fills the home tab with the newest content item, the featured (or else newest) challenge, recent
 * stories and the member's challenge counts. It loads once on the tab's first activation, starting
 * all four requests together and applying each successful result. When the app navigates back
 * here, OnNavigatedTo either reloads everything (forced reload, deleted story) or copies a
 * returned like state and comment count into the matching story or top content. Every command
 * shares the IsBusy flag, so only one runs at a time. The two like commands flip the like state
 * before the request and flip it back if the request fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Events;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// Home tab view model: the newest content item, the newest (featured first) challenge, the
    /// recent stories and the member's challenge counts. Loads on the first activation of the tab.
    /// </summary>
    public class HomePageViewModel : BaseTabbedViewModel
    {
        private readonly IContentService _contentService;
        private readonly IChallengesService _challengesService;
        private readonly IStoriesService _storiesService;
        private readonly IAccountService _accountService;
        private readonly IToastService _toastService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set to true before the load starts, so further activations while LoadData is still
        /// running do not start a second load.
        /// </summary>
        private bool _isLoaded;
        private Content _topContent;
        private Challenge _challenge;
        private ObservableCollection<Story> _stories;
        private int _challengesCompleted;
        private int _challengesAccepted;
        /// <summary>
        /// Starts as true, so the stats stay hidden until a stats request has succeeded.
        /// </summary>
        private bool _hideUserStats = true;

        public HomePageViewModel(
            INavigationService navigationService,
            IContentService contentService,
            IChallengesService challengesService,
            IStoriesService storiesService,
            IAccountService accountService,
            IToastService toastService,
            IEventAggregator eventAggregator) : base(navigationService)
        {
            _contentService = contentService;
            _challengesService = challengesService;
            _storiesService = storiesService;
            _accountService = accountService;
            _toastService = toastService;
            _eventAggregator = eventAggregator;

            // Each command runs its Execute method without awaiting it at the call site; every
            // Execute method below catches and logs its own exceptions.
            LikeCommand = new Command<int>(async id => await ExecuteLikeCommand(id));
            LikeStoryCommand = new Command<int>(async id => await ExecuteLikeStoryCommand(id));
            ContentTappedCommand = new Command<Content>(async content => await ExecuteContentTappedCommand(content));
            ChallengeTappedCommand = new Command<Challenge>(async challenge => await ExecuteChallengeTappedCommand(challenge));
            StoryTappedCommand = new Command<Story>(async story => await ExecuteStoryTappedCommand(story));
            ViewAllStoriesCommand = new Command(async () => await ExecuteViewAllStoriesCommand());
            // The bool is passed on as CompletedTapped: true when the completed counter was
            // tapped, false for the accepted counter.
            NavigateToMyChallenges = new Command<bool>(async completed => await ExecuteNavigateToMyChallenges(completed));
        }

        public ICommand LikeCommand { get; }
        public ICommand LikeStoryCommand { get; }
        public ICommand ContentTappedCommand { get; }
        public ICommand ChallengeTappedCommand { get; }
        public ICommand StoryTappedCommand { get; }
        public ICommand ViewAllStoriesCommand { get; }
        public ICommand NavigateToMyChallenges { get; }

        public Content TopContent
        {
            get => _topContent;
            set => SetProperty(ref _topContent, value);
        }

        public Challenge Challenge
        {
            get => _challenge;
            set => SetProperty(ref _challenge, value);
        }

        public ObservableCollection<Story> Stories
        {
            get => _stories;
            set => SetProperty(ref _stories, value);
        }

        public int ChallengesCompleted
        {
            get => _challengesCompleted;
            set => SetProperty(ref _challengesCompleted, value);
        }

        public int ChallengesAccepted
        {
            get => _challengesAccepted;
            set => SetProperty(ref _challengesAccepted, value);
        }

        /// <summary>
        /// Guests have no stats, and a failed stats request hides them too.
        /// </summary>
        public bool HideUserStats
        {
            get => _hideUserStats;
            set => SetProperty(ref _hideUserStats, value);
        }

        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);

            if (IsActive)
            {
                // Logged on every activation, including those after the data has already loaded.
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.HomeTabOpened);
            }

            // Loads only on the first activation, or after a load that threw.
            if (_isLoaded || !IsActive) return;

            _isLoaded = true;
            // The load is not awaited here, because this is a synchronous event override.
            LoadData().FireAndForget();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A forced reload runs whether or not the tab has loaded before, and returns before
            // the like/comment sync below.
            if (parameters.TryGetValue(Parameters.ForceReload, out bool reload) && reload)
            {
                LoadData().FireAndForget();
                return;
            }

            if (parameters.TryGetValue(Parameters.DeleteStorySuccess, out bool storyDeleted) && storyDeleted)
            {
                _toastService.ShowToast(ToastType.Warning, "", "Your story has been deleted.", "", "", "\uF06A");
                LoadData().FireAndForget();
                return;
            }

            // Back from the details pages: the like state and comment count are taken over.
            if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) &&
                parameters.TryGetValue(Parameters.Comments, out int comments))
            {
                // A StoryId takes precedence; a ContentId in the same parameters is then ignored.
                if (parameters.TryGetValue(Parameters.StoryId, out int storyId))
                {
                    var story = Stories?.FirstOrDefault(x => x.Id == storyId);
                    if (story != null)
                    {
                        // The count changes only when the state differs, so returning twice with
                        // the same state never counts it twice. Example: a story not liked with 5
                        // likes comes back with likeStatus true, giving 6 likes and IsLiked true.
                        if (story.IsLiked != likeStatus)
                        {
                            story.StatsModel.Likes += likeStatus ? 1 : -1;
                            story.IsLiked = likeStatus;
                        }
                        // The comment count is overwritten with the returned value, not adjusted
                        // by a difference.
                        story.StatsModel.Comments = comments;
                    }
                }
                else if (parameters.TryGetValue(Parameters.ContentId, out int contentId) && TopContent?.Id == contentId)
                {
                    if (TopContent.IsLiked != likeStatus)
                    {
                        TopContent.StatsModel.Likes += likeStatus ? 1 : -1;
                        TopContent.IsLiked = likeStatus;
                    }
                    TopContent.StatsModel.Comments = comments;
                }
            }
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // All requests start here and run at the same time.
                var contentTask = _contentService.GetContent(contentFilter: ContentFilterType.Newest.ToString(), currentPage: 1, pageSize: 1);
                var challengesTask = _challengesService.GetChallenges(orderBy: nameof(ChallengeOrderingEnum.Newest), page: 1, pageSize: 10);
                var storiesTask = _storiesService.GetStories(null, "Newest", 1, 10);
                // A guest never requests stats; the null task selects the branch that hides the
                // stats.
                var statsTask = App.GuestUser ? null : _accountService.GetUserProfileStats();

                var content = await contentTask;
                if (content.IsRequestSuccessful)
                {
                    // The page size is 1, so this is the single newest item, or null when there
                    // are no results.
                    TopContent = content.Data.Results.FirstOrDefault();
                }

                var challenges = await challengesTask;
                if (challenges.IsRequestSuccessful)
                {
                    // Example: results [A, B (featured), C] give B; with none featured they give
                    // A; with no results they give null.
                    Challenge = challenges.Data.Results.FirstOrDefault(x => x.Featured) ?? challenges.Data.Results.FirstOrDefault();
                }

                var stories = await storiesTask;
                if (stories.IsRequestSuccessful)
                {
                    // The whole collection is replaced on success; a failed request keeps the
                    // previous stories on screen.
                    Stories = new ObservableCollection<Story>(stories.Data.Results);
                }

                if (statsTask != null)
                {
                    var stats = await statsTask;
                    if (stats.IsRequestSuccessful)
                    {
                        ChallengesCompleted = stats.Data.ChallengesCompleted;
                        ChallengesAccepted = stats.Data.ChallengesAccepted;
                    }
                    // On failure the stats are hidden, but the counts from an earlier successful
                    // load stay in the properties.
                    HideUserStats = !stats.IsRequestSuccessful;
                }
                else
                {
                    HideUserStats = true;
                }

                // The error state appears only when all three feeds fail; a single success clears
                // it, and the stats result is not considered.
                ErrorLoadingData = !content.IsRequestSuccessful && !challenges.IsRequestSuccessful && !stories.IsRequestSuccessful;
            }
            catch (Exception ex)
            {
                ex.Log();

                // Cleared so that the next activation of the tab tries the load again.
                _isLoaded = false;
                ErrorLoadingData = true;
            }
            finally
            {
                // Runs on success and on exception, so the loader never stays visible.
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Reloads directly without using _isLoaded, so a manual retry works even after a
        /// successful first load.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            ErrorLoadingData = false;
            await LoadData();
        }

        private async Task ExecuteLikeCommand(int id)
        {
            // IsBusy is shared by every command here: a tap that arrives while another command is
            // running is dropped, not queued.
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(LikeCommand)}");

            try
            {
                // The return sits inside the try, so the finally block still clears IsBusy.
                if (App.GuestUser || TopContent == null) return;

                // Optimistic update, turned back if the request fails.
                TopContent.IsLiked = !TopContent.IsLiked;
                // Example: not liked with 10 likes becomes liked with 11; the request then sends
                // the new state, true.
                TopContent.StatsModel.Likes += TopContent.IsLiked ? 1 : -1;

                var result = await _contentService.LikeContent(id, TopContent.IsLiked);

                if (!result.IsRequestSuccessful)
                {
                    // The same rule in reverse: flipping back to not liked takes 11 back to 10.
                    TopContent.IsLiked = !TopContent.IsLiked;
                    TopContent.StatsModel.Likes += TopContent.IsLiked ? 1 : -1;

                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
                }
                else
                {
                    // Analytics is logged only after the server has accepted the change.
                    App.FirebaseAnalyticsService.LogEvent(TopContent.IsLiked ? AnalyticsEvents.LikedContent : AnalyticsEvents.UnLikedContent);
                }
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

        private async Task ExecuteLikeStoryCommand(int id)
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(LikeStoryCommand)}");

            try
            {
                if (App.GuestUser) return;

                // The story is looked up by id in the stories currently loaded on this tab.
                var story = Stories.FirstOrDefault(x => x.Id == id);

                // Optimistic update, turned back if the request fails.
                story.IsLiked = !story.IsLiked;
                story.StatsModel.Likes += story.IsLiked ? 1 : -1;

                var result = await _storiesService.LikeStory(id, story.IsLiked);

                if (!result.IsRequestSuccessful)
                {
                    story.IsLiked = !story.IsLiked;
                    story.StatsModel.Likes += story.IsLiked ? 1 : -1;

                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
                }
                else
                {
                    App.FirebaseAnalyticsService.LogEvent(story.IsLiked ? AnalyticsEvents.LikedStory : AnalyticsEvents.UnLikedStory);
                }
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

        private async Task ExecuteContentTappedCommand(Content content)
        {
            // A null argument is rejected before IsBusy is set, so it leaves the busy state
            // untouched.
            if (IsBusy || content == null) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ContentTappedCommand)}");

            try
            {
                // OnNavigatedTo later matches a returned ContentId or StoryId against the items
                // loaded here.
                var navigationParams = new NavigationParameters { { Parameters.ContentId, content.Id } };
                await NavigationService.NavigateAsync(Pages.ContentDetailsPage, navigationParams);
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

        private async Task ExecuteChallengeTappedCommand(Challenge challenge)
        {
            if (IsBusy || challenge == null) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ChallengeTappedCommand)}");

            try
            {
                var navigationParams = new NavigationParameters { { Parameters.ChallengeId, challenge.Id } };
                await NavigationService.NavigateAsync(Pages.ChallengeDetailsPage, navigationParams);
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

        private async Task ExecuteStoryTappedCommand(Story story)
        {
            if (IsBusy || story == null) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(StoryTappedCommand)}");

            try
            {
                var navigationParams = new NavigationParameters { { Parameters.StoryId, story.Id } };
                await NavigationService.NavigateAsync(Pages.StoryDetailsPage, navigationParams);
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

        private async Task ExecuteViewAllStoriesCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ViewAllStoriesCommand)}");

            try
            {
                await NavigationService.NavigateAsync(Pages.StoriesPage);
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

        private async Task ExecuteNavigateToMyChallenges(bool completed)
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(NavigateToMyChallenges)}");

            try
            {
                // As on the profile tab: the challenges tab opens on "My Challenges", with the
                // completed or the accepted counter's choice.
                _eventAggregator.GetEvent<SelectingChallengeTab>().Publish(new ChallengeStatsTapped { CompletedTapped = completed, Index = 1 });
                // Selects the tab by page name; the result reports failure when no such tab
                // exists.
                var result = await NavigationService.SelectTabAsync("ChallengesPage");

                // Without a Challenges tab (the MM tabs) the page opens over this one, on "My Challenges".
                if (!result.Success)
                    await NavigationService.NavigateAsync("ChallengesPage", new NavigationParameters { { Parameters.ChallengeTab, 1 } });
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
