using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Events;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class ChallengeDetailsPageViewModel : BaseViewModel
    {
        private readonly IChallengesService _challengesService;
        private readonly IToastService _toastService;
        private readonly IStoriesService _storiesService;
        private readonly IPageDialogService _pageDialogService;        
        private readonly IAccountService _accountService;       
        private readonly IEventAggregator _eventAggregator;
        private readonly IScreenManagmentService _screenManagmentService;
        private readonly IPopupDialogService _popupDialogService;

        private int _challengeId;
        private Challenge _challenge;
        private List<Content> _relatedContentList;
        private List<Story> _relatedStories;
        private bool _hasVideoStreamingUrl;
        private string _videoSource;
        /// <summary>
        /// Source of the token handed to the Undo toasts. It is replaced after each undo, because a
        /// cancelled source cannot be reset.
        /// </summary>
        private CancellationTokenSource _cts;
        private string _userPhoto;
        /// <summary>
        /// Starts empty so guest users, who skip the profile call, still sort with no matches and
        /// keep the server order.
        /// </summary>
        private List<int> _userTags = new List<int>();

        public ChallengeDetailsPageViewModel(INavigationService navigationService, 
            IChallengesService challengesService, 
            IStoriesService storiesService, 
            IPageDialogService pageDialogService, 
            IAccountService accountService, 
            IEventAggregator eventAggregator,
            IScreenManagmentService screenManagmentService,
            IToastService toastService,
            IPopupDialogService popupDialogService) 
            : base(navigationService) 
        { 
            _challengesService = challengesService;
            _toastService = toastService;
            _storiesService = storiesService;
            _pageDialogService = pageDialogService;
            _accountService = accountService;
            _eventAggregator = eventAggregator;
            _screenManagmentService = screenManagmentService;
            _popupDialogService = popupDialogService;

            _cts = new CancellationTokenSource();

            LikeStoryCommand = new Command<int>(async (id) => await ExecuteLikeStoryCommand(id));
            CompleteChallengeCommand = new Command(async () => await ExecuteCompleteChallengeCommand());
            SkipChallengeCommand = new Command(async () => await ExecuteSkipChallengeCommand());
            BeginChallengeCommand = new Command(async () => await ExecuteBeginChallengeCommand());
            OpenStoryDetailsCommand = new Command<int>(async (id) => await ExecuteOpenStoryDetailsCommand(id));
            OpenContentDetailsCommand = new Command<int>(async (id) => await ExecuteOpenContentDetailsCommand(id));
            UndoCompleteChallengeCommand = new Command(async () => await UndoCompleteChallenge());
            ShareStoryCommand = new Command(async () => await ExecuteShareStoryCommand());
        }

        public ICommand LikeStoryCommand { get; }
        public ICommand CompleteChallengeCommand { get; }
        public ICommand SkipChallengeCommand { get; }
        public ICommand BeginChallengeCommand { get; }
        public ICommand OpenStoryDetailsCommand { get; }
        public ICommand OpenContentDetailsCommand { get; }
        public ICommand UndoCompleteChallengeCommand { get; }
        public ICommand ShareStoryCommand { get; }

        public Challenge Challenge
        {
            get => _challenge;
            set => SetProperty(ref _challenge, value);
        }

        public string VideoSource
        {
            get => _videoSource;
            set => SetProperty(ref _videoSource, value);
        }

        public bool HasVideoStreamingUrl
        {
            get => _hasVideoStreamingUrl;
            set => SetProperty(ref _hasVideoStreamingUrl, value);
        }

        public List<Content> RelatedContentList 
        { 
            get => _relatedContentList;
            // HasRelatedContent is computed from this list, so it is raised by hand when the list
            // is replaced.
            set => SetProperty(ref _relatedContentList , value, () =>
            {
                RaisePropertyChanged(nameof(HasRelatedContent));
            });
        }

        public bool HasRelatedContent => RelatedContentList != null && RelatedContentList.Any();

        public List<Story> RelatedStories
        {
            get => _relatedStories;
            // HasRelatedStories is computed from this list, so it is raised by hand when the list
            // is replaced.
            set => SetProperty(ref _relatedStories , value, () =>
            {
                RaisePropertyChanged(nameof(HasRelatedStories));
            });
        }

        public string UserPhoto
        {
            get => _userPhoto;
            set => SetProperty(ref _userPhoto , value);
        }

        public bool HasRelatedStories => RelatedStories != null && RelatedStories.Any();

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If the parameter is missing, _challengeId stays 0 and that id is requested.
            parameters.TryGetValue(Parameters.ChallengeId, out _challengeId);            

            // Not awaited; LoadData catches its own errors and sets ErrorLoadingData.
            LoadData().FireAndForget();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // Only one of these back-navigation cases runs per return, checked in this order.
                if (parameters.TryGetValue(Parameters.ConfirmMarkAsIncomplete, out bool confirmMarkAsIncomplete) && confirmMarkAsIncomplete)
                {
                    // Confirmed to mark as uncompleted, so set it as not completed
                    HandleUndoCompleteChallenge().FireAndForget();
                }
                else if (parameters.TryGetValue(Parameters.TakeMoreChallenges, out bool takeMoreChallenges) && takeMoreChallenges)
                {
                    // Remove challenge details page from the stack
                    ExecuteGoBackCommand().FireAndForget();
                }
                else if (parameters.TryGetValue(Parameters.AddStory, out bool addStory) && addStory)
                {
                    // Add story
                    CreateNewStory().FireAndForget();
                }
                else if (parameters.TryGetValue(Parameters.DeleteStorySuccess, out bool storyDeleted) && storyDeleted)
                {
                    _toastService.ShowToast(ToastType.Warning, "", "Your story has been deleted.", "", "", "\uF06A");
                    ExecuteReloadCommand().FireAndForget();
                }

                // Runs after the back-navigation branches above, not as part of the else-if chain,
                // so the returned like state and comment count are applied even when one of those
                // branches also ran.
                if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) && parameters.TryGetValue(Parameters.StoryId, out int storyId) && parameters.TryGetValue(Parameters.Comments, out int comments))
                {
                    // Called when returning from story details
                    var story = RelatedStories.FirstOrDefault(x => x.Id == storyId);

                    // The like count is changed only when the returned state differs from the
                    // local one, so a repeat return does not count twice. For example, with
                    // IsLiked false, Likes 10 and likeStatus true, this gives Likes 11.
                    if (story.IsLiked != likeStatus)
                    {
                        story.StatsModel.Likes += likeStatus ? 1 : -1;
                        story.IsLiked = likeStatus;
                    }

                    // The comment count is replaced with the returned value rather than adjusted,
                    // so it matches the details page.
                    story.StatsModel.Comments = comments;
                }
            }            
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // All three requests start here, before the profile call is awaited, so they run
                // at the same time as it. Their results are awaited further down.
                var challengeTask = _challengesService.GetChallengeDetails(_challengeId);
                var relatedContentTask = _challengesService.GetRelatedContent(_challengeId, 1, 4);
                var relatedStoriesTask = _challengesService.GetRelatedStories(_challengeId, 1, 4);
                
                if (!App.GuestUser)
                {
                    // Get user tags
                    var user = await _accountService.GetUserProfile();
                    if (user != null && user.IsRequestSuccessful)
                    {
                        // These tag ids drive the tag sorting below, so the profile must be
                        // awaited before sorting.
                        _userTags = user.Data.TagIds;

                        UserPhoto = user.Data.Image;
                    }
                    else
                    {
                        _userTags = new List<int>();
                    }
                }

                // Challenge details
                var result = await challengeTask;

                if (!result.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // Sort tags by user interests
                if (result.Data.Tags != null)
                {
                    // OrderByDescending on a bool puts true first. Because LINQ ordering is
                    // stable, the server order is kept inside each group. For example, tags [5, 8,
                    // 3] with user tags [3] become [3, 5, 8].
                    result.Data.Tags = result.Data.Tags
                        .OrderByDescending(x => _userTags.Any(y => y == x.Id))
                        .ToList();
                }

                Challenge = result.Data;

            
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengeDetailsPageOpened, new Dictionary<string, string>
                {
                    { "Id", _challengeId.ToString() },
                    { "Name", Challenge.Title }
                });

                // A streaming URL is preferred when present; otherwise the plain video field is
                // used, even if it is empty too.
                VideoSource = string.IsNullOrEmpty(Challenge.VideoStreamingUrl) ? Challenge.Video : Challenge.VideoStreamingUrl;

                // Awaiting Related content
                var relatedContent = await relatedContentTask;
                // When the request returns no data, the list becomes null and HasRelatedContent
                // turns false.
                RelatedContentList = relatedContent.Data?.Results;

                // Awaiting Related Stories
                var relatedStoriesResult = await relatedStoriesTask;

                // If results were not null
                if (relatedStoriesResult != null && relatedStoriesResult.IsRequestSuccessful)
                {
                    // Sort tags by user interests
                    relatedStoriesResult.Data.Results.ForEach((x) =>
                    {
                        if (x.Tags != null)
                        {
                            x.Tags = x.Tags
                                .OrderByDescending(y => _userTags.Any(z => z == y.Id))
                                .ToList();
                        }

                    });

                    RelatedStories = relatedStoriesResult.Data.Results;
                }

                // Marked as viewed
                _challengesService.MarkAsViewed(_challengeId).FireAndForget();

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();

                ErrorLoadingData = true;
            }
            finally
            {
                // Waits 100 ms before hiding the loader, so the bound views can take the new
                // values first.
                await Task.Delay(100);
                ShowLoader = false;
            }
        }

        private async Task CreateNewStory()
        {
            try
            {
                var options = new List<SelectableItem>
                {
                    new SelectableItem
                    {
                        Id = 1,
                        Icon = "\uF305",
                        Text = "Written story",
                        Callback = async () =>
                        {
                            var param = new NavigationParameters();
                            param.Add(Parameters.StoryType, StoryTypeEnum.Text);
                            param.Add(Parameters.Challenge, Challenge);

                            // The "../" prefix removes this page before the add-story page is
                            // pushed. Because of that, the challenge object itself is passed along
                            // in the parameters.
                            await NavigationService.NavigateAsync($"../{Pages.AddStoryPage}", param, true, true);
                        }
                    },
                    new SelectableItem
                    {
                        Id = 2,
                        Icon = "\uF03D",
                        Text = "Video story",
                        Callback = async () =>
                        {
                            var param = new NavigationParameters();
                            param.Add(Parameters.StoryType, StoryTypeEnum.Video);
                            param.Add(Parameters.Challenge, Challenge);

                            await NavigationService.NavigateAsync($"../{Pages.AddStoryPage}", param, true, true);
                        }
                    },
                };

                var navParams = new NavigationParameters();
                navParams.Add(Parameters.Options, options);
                navParams.Add(Parameters.Title, "Post a story");

                // The popup returns the chosen option's Id. Only 1 and 2 are defined.
                var result = await _popupDialogService.DisplayAsync(Pages.SelectionPopup, navParams, true, false);

                if (result != null && result.TryGetValue(Parameters.Selection, out int selectionId))
                {
                    // First throws if the returned id matches no option; the catch below logs it.
                    options.First(x => x.Id == selectionId).Callback();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        protected override async Task ExecuteReloadCommand()
        {
            // Cleared first so the error view hides while the reload runs.
            ErrorLoadingData = false;

            await LoadData();
        }

        private async Task ExecuteLikeStoryCommand(int id)
        {
            // The shared IsBusy flag lets only one guarded command run at a time. A second tap
            // while one is running is dropped, not queued.
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered LikeStoryCommand");

            try
            {
                // Guests return before any change, and the finally block still clears IsBusy.
                if (App.GuestUser)
                {
                    return;
                }

                var story = RelatedStories.FirstOrDefault(x => x.Id == id);

                // Optimistic update: the like state and count change before the request is sent.
                // For example, an unliked story with 4 likes shows liked with 5.
                story.IsLiked = !story.IsLiked;
                story.StatsModel.Likes += story.IsLiked ? 1 : -1;

                var result = await _storiesService.LikeStory(id, story.IsLiked);

                if (!result.IsRequestSuccessful)
                {
                    // On failure the toggle is reversed, so the example above goes back to unliked
                    // with 4.
                    story.IsLiked = !story.IsLiked;
                    story.StatsModel.Likes += story.IsLiked ? 1 : -1;

                    App.FirebaseAnalyticsService.LogEvent(story.IsLiked ? AnalyticsEvents.LikedStory : AnalyticsEvents.UnLikedStory);

                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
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

        private async Task ExecuteCompleteChallengeCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered CompleteChallengeCommand");

            try
            {
                ShowLoading = true;

                var result = await _challengesService.CompleteChallenge(Challenge.Id, true);

                if (result.IsRequestSuccessful)
                {
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengeCompleted);

                    Challenge.CompletedByUser = true;

                    // ForceReload and the ChallengeUpdated event tell other pages that this
                    // challenge's state changed.
                    ForceReload = true;

                    _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);

                    // The loader is hidden before the popup opens, so it is not left showing
                    // behind it.
                    ShowLoading = false;

                    var navParams = new NavigationParameters();
                    navParams.Add(Parameters.Challenge, Challenge.Title);

                    await NavigationService.NavigateAsync(Pages.ConfirmChallengePopupPage, navParams);
                }
                else
                {
                    ShowLoading = false;

                    _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage);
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

        /// <summary>
        /// Only opens the confirmation popup; the completion state is not changed here.
        /// </summary>
        private async Task UndoCompleteChallenge()
        {
            App.Logger.Log("Triggered UndoCompleteChallenge");

            try
            {
                ShowLoading = true;

                _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);

                await NavigationService.NavigateAsync(Pages.UncompleteChallengePopupPage);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        private async Task HandleUndoCompleteChallenge()
        {
            App.Logger.Log("Triggered HandleUndoCompleteChallenge");

            try
            {
                ShowLoading = true;

                var result = await _challengesService.CompleteChallenge(Challenge.Id, false);

                if (result.IsRequestSuccessful)
                {
                    Challenge.CompletedByUser = false;

                    ForceReload = true;

                    _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        private async Task ExecuteBeginChallengeCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered BeginChallengeCommand");

            try
            {
                if (App.GuestUser)
                {
                    ShowLoginMessage = true;
                    return;
                }

                ShowLoading = true;

                // If skipped by user, only undo challenge skip
                if (Challenge.SkippedByUser)
                {
                    var unskipResult = await _challengesService.SkipChallenge(Challenge.Id, false);

                    if (unskipResult.IsRequestSuccessful)
                    {
                        App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengeStarted);

                        Challenge.SkippedByUser = false;

                        ForceReload = true;

                        _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);
                    }
                }
                else
                {
                    var result = await _challengesService.BeginChallenge(Challenge.Id, true);

                    if (result.IsRequestSuccessful)
                    {
                        App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengeStarted);

                        Challenge.AcceptedByUser = true;

                        _toastService.ShowToast(
                            ToastType.Success, 
                            "Great", 
                            $"\"{Challenge.Title}\" has been added to your challenges.", 
                            "",
                            "Undo",
                            "\uF058",
                            null,
                            new Command(async () => await UndoBeginChallenge()),
                            _cts.Token);

                        ForceReload = true;

                        _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);
                    }
                    else
                    {
                        _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        private async Task UndoBeginChallenge()
        {
            App.Logger.Log("Triggered UndoBeginChallenge");

            try
            {
                ShowLoading = true;

                // Cancels the token given to the undo toasts, then makes a new source so later
                // toasts get a token that has not been cancelled.
                _cts.Cancel();
                _cts = new CancellationTokenSource();

                // The result of this call is not checked; the local state is set to not accepted
                // either way.
                await _challengesService.BeginChallenge(Challenge.Id, false);

                Challenge.AcceptedByUser = false;

                _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        private async Task ExecuteSkipChallengeCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered SkipChallengeCommand");

            try
            {
                ShowLoading = true;

                var result = await _challengesService.SkipChallenge(Challenge.Id, true);

                // The loader is hidden before the result is checked, so it is not left showing
                // behind either toast.
                ShowLoading = false;

                if (result.IsRequestSuccessful)
                {
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengeSkipped);

                    Challenge.SkippedByUser = true;

                    _toastService.ShowToast(
                        ToastType.Success, 
                        "Saved for later", 
                        $"We have this saved for you in your \"My Challenges\" tab", 
                        "",
                        "Undo",
                        "\uF061",
                        null,
                        new Command(async () => await UndoSkipChallenge()),
                        _cts.Token);

                    ForceReload = true;

                    _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);
                }
                else
                {
                    
                    _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage);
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

        private async Task UndoSkipChallenge() 
        {
            App.Logger.Log("Triggered UndoSkipChallenge");

            try
            {
                ShowLoading = true;

                // Shares the same token source as the begin flow, so this also ends a begin toast
                // that is still open.
                _cts.Cancel();
                _cts = new CancellationTokenSource();

                var result = await _challengesService.SkipChallenge(Challenge.Id, false);

                if (result.IsRequestSuccessful)
                {
                    Challenge.SkippedByUser = false;

                    ForceReload = true;

                    _eventAggregator.GetEvent<ChallengeUpdated>().Publish(true);
                }
                else
                {
                    
                    _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        private async Task ExecuteOpenStoryDetailsCommand(int id)
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered OpenStoryDetailsCommand");

            try
            {
                var param = new NavigationParameters();
                param.Add(Parameters.StoryId, id);

                await NavigationService.NavigateAsync(Pages.StoryDetailsPage, param);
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

        private async Task ExecuteOpenContentDetailsCommand(int id)
        {
            if (IsBusy) return;
            IsBusy = true;

            // Logs the same name as the story command, so log lines alone do not tell the two
            // apart.
            App.Logger.Log("Triggered OpenStoryDetailsCommand");

            try
            {
                var param = new NavigationParameters();
                param.Add(Parameters.ContentId, id);

                await NavigationService.NavigateAsync(Pages.ContentDetailsPage, param);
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

        private async Task ExecuteShareStoryCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered OpenStoryDetailsCommand");

            try
            {
                // Holds IsBusy while the popup is open, so other guarded commands are ignored
                // until it closes.
                await CreateNewStory();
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
