/*
 * Loads one story's details for display and keeps its like and comment counts in step with the
 * pages around it. Initialize reads the story id from the navigation parameters and starts
 * LoadData without awaiting it. LoadData fetches the story and, for signed-in users, the profile.
 * It then puts the user's own tags first and records a baseline like status and comment count.
 * OnNavigatedTo folds in comment counts and a delete result returned from popups, and
 * OnNavigatedFrom hands any changed counts back to the previous page. The four command handlers
 * share IsBusy, so while one is running the others return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class StoryDetailsPageViewModel : BaseViewModel
    {
        private readonly IStoriesService _storiesService;
        private readonly IToastService _toastService;
        private readonly IAccountService _accountService;

        /// <summary>
        /// Tag ids from the signed-in user's profile. The list stays empty for guests, when the
        /// profile request fails, or when the profile has no tags; the tag sort in LoadData then
        /// leaves the server order as it is.
        /// </summary>
        private List<int> _userTags = new List<int> ();

        /// <summary>
        /// Filled by Initialize from the navigation parameters; it stays 0 when the StoryId
        /// parameter is absent.
        /// </summary>
        private int _storyId;
        private StoryDetails _story;
        private string _newComment;
        private bool _hasChallenge;
        /// <summary>
        /// Like status and comment count captured when the story loads. OnNavigatedFrom compares
        /// the current story against them to decide whether to send results back.
        /// </summary>
        private bool _storyLikeStatus;
        private int _commentsCount;
        private bool _optionsButtonVisible;

        private string _storyDescription;

        /// <summary>
        /// Raised with the new description text as sender, and null event args, each time
        /// StoryDescription changes to a different value.
        /// </summary>
        public EventHandler StoryDescriptionLoaded;

        /// <summary>
        /// Default color, read once from the application resource dictionary when the view model is
        /// constructed.
        /// </summary>
        private Color _storyColor = (Color) Application.Current.Resources["neutral9Color"];

        public StoryDetailsPageViewModel(
            INavigationService navigationService,
            IStoriesService storiesService,
            IAccountService accountService,
            IToastService toastService) 
            : base(navigationService)
        {
            _storiesService = storiesService;
            _toastService = toastService;
            _accountService = accountService;

            // Each command awaits its handler inside an async lambda; the handlers catch and log
            // their own exceptions.
            LikeStoryCommand = new Command<int>(async id => await ExecuteLikeStoryCommand(id));
            OpenCommentsCommand = new Command(async () => await ExecuteOpenCommentsCommand());
            OpenOptionsCommand = new Command(async () => await ExecuteOpenOptionsCommand());
            NavigateToChallengeCommand = new Command<int>(async id => await ExecuteNavigateToChallengeCommand(id));
        }

        public ICommand LikeStoryCommand { get; }
        public ICommand OpenCommentsCommand { get; }
        public ICommand OpenOptionsCommand { get; }
        public ICommand NavigateToChallengeCommand { get; }

        #region -- Public properties --

        public StoryDetails Story
        {
            get => _story;
            set => SetProperty(ref _story, value);
        }

        public string StoryDescription
        {
            get => _storyDescription;
            set => SetProperty(ref _storyDescription, value, () =>
            {
                StoryDescriptionLoaded?.Invoke(StoryDescription, null);
            });
        }

        public string NewComment
        {
            get => _newComment;
            set => SetProperty(ref _newComment, value);
        }

        public bool HasChallenge
        {
            get => _hasChallenge;
            set => SetProperty(ref _hasChallenge, value);
        }

        public bool OptionsButtonVisible
        {
            get => _optionsButtonVisible;
            set => SetProperty(ref _optionsButtonVisible, value);
        }

        public Color StoryColor
        {
            get => _storyColor;
            set => SetProperty(ref _storyColor, value);
        }

        #endregion

        public override void Initialize(INavigationParameters parameters)
        {
            // The id has to be in place before LoadData starts, because LoadData requests the
            // story by _storyId.
            parameters.TryGetValue(Parameters.StoryId, out _storyId);
            LoadData().FireAndForget();
        }

        /// <summary>
        /// On a back navigation, a Comments value is added to the loaded count; for example, 5
        /// comments plus 2 returned gives 7. A DeleteStorySuccess of false shows an error toast and
        /// keeps this page. A value of true goes back again with the same parameters, so the
        /// previous page also receives the result.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.TryGetValue(Parameters.Comments, out int comments))
                {
                    Story.StatsModel.Comments += comments;
                }
            }

            if (parameters.TryGetValue(Parameters.DeleteStorySuccess, out bool success))
            {
                if (!success)
                {
                    _toastService.ShowToast(ToastType.Error, "Error", "Failed deleting story.");
                    return;
                }

                await NavigationService.GoBackAsync(parameters);
            }
        }

        /// <summary>
        /// Parameters are added only when the like status or comment count differs from the
        /// baselines captured in LoadData. For example, a count that went from 5 to 7 sends
        /// Comments 7, the like status and the story id. Nothing is added if the story never
        /// loaded.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            if (Story != null)
            {
                if (_storyLikeStatus != Story.IsLiked || _commentsCount != Story.StatsModel.Comments)
                {
                    parameters.Add(Parameters.Comments, Story.StatsModel.Comments);
                    parameters.Add(Parameters.LikeStatus, Story.IsLiked);
                    parameters.Add(Parameters.StoryId, Story.Id);
                }
            }
        }

        /// <summary>
        /// A failed details request sets ErrorLoadingData and returns early. The finally block
        /// still hides the loader, and any exception is logged rather than rethrown.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                var data = await _storiesService.GetStoryDetails(_storyId);
                if (!data.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                if (!App.GuestUser)
                {
                    var profileData = await _accountService.GetUserProfile();
                    // An unsuccessful profile request and a profile with no tags both reset the
                    // user tag list to empty.
                    if (profileData.IsRequestSuccessful && profileData.Data.TagIds.Any())
                    {
                        _userTags = profileData.Data.TagIds;
                    }
                    else
                    {
                        _userTags = new List<int>();
                    }

                    // Guests skip this block, so for them the options button keeps its previous
                    // value, which is false on the first load.
                    OptionsButtonVisible = data.Data.AuthorUserId == profileData.Data?.UserId;
                }
                
                
                if (data.Data.Tags != null)
                {
                    // A stable descending sort on a bool key: tags whose id is among the user's
                    // tags come first, and both groups keep their server order. For example, tags
                    // [3, 7, 9] with user tags {9} become [9, 3, 7].
                    data.Data.Tags = data.Data.Tags
                        .OrderByDescending(x => _userTags.Any(y => y == x.Id))
                        .ToList();
                }

                Story = data.Data;
                // Copying the description through the property runs its change callback, which
                // raises StoryDescriptionLoaded.
                StoryDescription = Story.Description;
                HasChallenge = Story.Challenge != null;

                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengeDetailsPageOpened,
                    new Dictionary<string, string>
                    {
                        {"Id", _storyId.ToString()},
                        {"Name", Story.Title}
                    });

                // A reload overwrites these baselines, so later comparisons are made against the
                // most recent load.
                _commentsCount = Story.StatsModel.Comments;
                _storyLikeStatus = Story.IsLiked;

                // Started without awaiting, so hiding the loader doesn't wait for this call.
                _storiesService.MarkStoryAsViewed(_storyId).FireAndForget();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // The loader stays up another 100 ms after every attempt, successful or not,
                // before it is hidden.
                await Task.Delay(100);
                ShowLoader = false;
            }
        }

        protected override async Task ExecuteReloadCommand()
        {
            // The error flag is cleared before the new attempt, so the error state hides while
            // loading runs again.
            ErrorLoadingData = false;
            await LoadData();
        }

        /// <summary>
        /// Optimistic toggle: the flag and count change before the request, so 10 likes become 11
        /// when liking. On failure both are flipped back, 11 to 10, and the server's message is
        /// shown. Guests return before any change, and finally still clears IsBusy.
        /// </summary>
        private async Task ExecuteLikeStoryCommand(int id)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.LikeStoryCommand)}");

            try
            {
                if (App.GuestUser)
                {
                    return;
                }

                Story.IsLiked = !Story.IsLiked;
                Story.StatsModel.Likes += Story.IsLiked ? 1 : -1;

                var result = await _storiesService.LikeStory(id, Story.IsLiked);
                if (!result.IsRequestSuccessful)
                {
                    Story.IsLiked = !Story.IsLiked;
                    Story.StatsModel.Likes += Story.IsLiked ? 1 : -1;
                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage);

                    App.FirebaseAnalyticsService.LogEvent(Story.IsLiked
                        ? AnalyticsEvents.LikedStory
                        : AnalyticsEvents.UnLikedStory);
                }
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
        /// Opens the comments popup with the story id and the story content type; a Comments value
        /// passed back on return is handled in OnNavigatedTo.
        /// </summary>
        private async Task ExecuteOpenCommentsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.OpenCommentsCommand)}");

            try
            {
                var navParams = new NavigationParameters
                {
                    {Parameters.Id, Story.Id},
                    {Parameters.ContentType, ContentTypeComment.Story}
                };

                await NavigationService.NavigateAsync(Pages.CommentsPopupPage, navParams);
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
        /// Opens the options popup for this story; a DeleteStorySuccess value passed back is
        /// handled in OnNavigatedTo.
        /// </summary>
        private async Task ExecuteOpenOptionsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.OpenOptionsCommand)}");

            try
            {
                var navParams = new NavigationParameters
                {
                    {Parameters.StoryId, Story.Id},
                };

                await NavigationService.NavigateAsync(Pages.OptionsPopup, navParams);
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
        /// The challenge id comes from the loaded story. If Story or its Challenge is null, the
        /// exception is caught and logged and no navigation happens.
        /// </summary>
        private async Task ExecuteNavigateToChallengeCommand(int id)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.NavigateToChallengeCommand)}");

            try
            {
                var navParams = new NavigationParameters
                {
                    {Parameters.ChallengeId, Story.Challenge.Id},
                };

                await NavigationService.NavigateAsync(Pages.ChallengeDetailsPage, navParams);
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
