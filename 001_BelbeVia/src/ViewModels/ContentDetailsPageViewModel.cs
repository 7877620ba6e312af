/*
 * Initialize reads the content id and starts LoadData. LoadData sends the details, related content
 * and related stories requests together, awaits the details first and stops on failure. Otherwise
 * it sets the media, reads both related lists and records the like and comment baseline. Every
 * command shares the IsBusy flag, so only one runs at a time. OnNavigatedTo merges what pages
 * above hand back into the related lists or the comment count, and OnNavigatedFrom compares the
 * item with the baseline to decide whether to report back. The baseline exists only after a full,
 * successful load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// View model for a content item's details page: the item with its media, its related
    /// challenge, content and stories, the like, the comments popup and the file download.
    /// When leaving, like and comment changes are handed back to the page below.
    /// </summary>
    public class ContentDetailsPageViewModel : BaseViewModel
    {
        private readonly IContentService _contentService;
        private readonly IStoriesService _storiesService;
        private readonly IFileDownloadService _fileDownloadService;
        private readonly IToastService _toastService;

        private int _contentId;
        private ContentDetails _contentDetails;
        private Challenge _challenge;
        private List<Content> _relatedContent;
        private List<Story> _relatedStories;
        private string _videoSource;
        private HtmlWebViewSource _audio;
        /// <summary>
        /// Like state as loaded. With _commentsCount it is the baseline OnNavigatedFrom compares
        /// against, and it is set only at the end of a successful LoadData.
        /// </summary>
        private bool _contentLikeStatus;
        private int _commentsCount;

        public ContentDetailsPageViewModel(
            INavigationService navigationService,
            IContentService contentService,
            IStoriesService storiesService,
            IFileDownloadService fileDownloadService,
            IToastService toastService)
            : base(navigationService)
        {
            _contentService = contentService;
            _storiesService = storiesService;
            _fileDownloadService = fileDownloadService;
            _toastService = toastService;

            // Command runs these lambdas without awaiting them, so each Execute method catches and
            // logs its own exceptions.
            LikeCommand = new Command(async () => await ExecuteLikeCommand());
            CommentsCommand = new Command(async () => await ExecuteCommentsCommand());
            DownloadCommand = new Command(async () => await ExecuteDownloadCommand());
            NavigateToChallengeCommand = new Command(async () => await ExecuteNavigateToChallengeCommand());
            // Command<int> receives the item id as its command parameter.
            OpenContentDetailsCommand = new Command<int>(async id => await ExecuteOpenContentDetailsCommand(id));
            NavigateToStoryDetailsCommand = new Command<int>(async id => await ExecuteNavigateToStoryDetailsCommand(id));
            LikeStoryCommand = new Command<int>(async id => await ExecuteLikeStoryCommand(id));
        }

        public ICommand LikeCommand { get; }
        public ICommand CommentsCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand NavigateToChallengeCommand { get; }
        public ICommand OpenContentDetailsCommand { get; }
        public ICommand NavigateToStoryDetailsCommand { get; }
        public ICommand LikeStoryCommand { get; }

        #region -- Public properties --

        public ContentDetails ContentDetails
        {
            get => _contentDetails;
            // The flags below are computed from the item, so they are raised with it.
            set => SetProperty(ref _contentDetails, value, () =>
            {
                RaisePropertyChanged(nameof(IsVideo));
                RaisePropertyChanged(nameof(IsAudio));
                RaisePropertyChanged(nameof(IsDocument));
                RaisePropertyChanged(nameof(IsBlog));
                RaisePropertyChanged(nameof(HasDownload));
            });
        }

        /// <summary>
        /// Exact, case-sensitive string matches; any other ContentType leaves all four flags false.
        /// </summary>
        public bool IsVideo => ContentDetails?.ContentType == "Video";
        public bool IsAudio => ContentDetails?.ContentType == "Audio";
        public bool IsDocument => ContentDetails?.ContentType == "Document";
        public bool IsBlog => ContentDetails?.ContentType == "Blog";
        /// <summary>
        /// False while ContentDetails is null: ?. yields null, and IsNullOrEmpty(null) is true.
        /// </summary>
        public bool HasDownload => !string.IsNullOrEmpty(ContentDetails?.Download);

        public string VideoSource
        {
            get => _videoSource;
            set => SetProperty(ref _videoSource, value);
        }

        public HtmlWebViewSource Audio
        {
            get => _audio;
            set => SetProperty(ref _audio, value);
        }

        public Challenge Challenge
        {
            get => _challenge;
            set => SetProperty(ref _challenge, value, () => RaisePropertyChanged(nameof(HasChallenge)));
        }

        public bool HasChallenge => Challenge != null;

        public List<Content> RelatedContent
        {
            get => _relatedContent;
            set => SetProperty(ref _relatedContent, value, () => RaisePropertyChanged(nameof(HasRelatedContent)));
        }

        /// <summary>
        /// False before loading and when the request returned no Data, because Results then stays
        /// null.
        /// </summary>
        public bool HasRelatedContent => RelatedContent != null && RelatedContent.Any();

        public List<Story> RelatedStories
        {
            get => _relatedStories;
            set => SetProperty(ref _relatedStories, value, () => RaisePropertyChanged(nameof(HasRelatedStories)));
        }

        public bool HasRelatedStories => RelatedStories != null && RelatedStories.Any();

        #endregion

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If the parameter is missing, _contentId stays 0 and that id is requested.
            parameters.TryGetValue(Parameters.ContentId, out _contentId);

            // Started without being awaited, so Initialize returns at once; LoadData reports
            // through ShowLoader and ErrorLoadingData and catches its own errors.
            LoadData().FireAndForget();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a return from a page pushed on top carries results; first arrival is handled by
            // Initialize.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
                return;

            // Needs both LikeStatus and Comments, the pair this page type itself sends from
            // OnNavigatedFrom along with ContentId.
            if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) && parameters.TryGetValue(Parameters.Comments, out int comments))
            {
                // Back from a related story or a related content item: its like state and
                // comment count are taken over.
                Content content = null;
                Story story = null;
                // StoryId is checked first. If it is present but not found in RelatedStories,
                // ContentId is never looked at, so nothing is updated.
                if (parameters.TryGetValue(Parameters.StoryId, out int storyId))
                    story = RelatedStories?.FirstOrDefault(x => x.Id == storyId);
                else if (parameters.TryGetValue(Parameters.ContentId, out int contentId))
                    content = RelatedContent?.FirstOrDefault(x => x.Id == contentId);

                if (story != null)
                {
                    if (story.IsLiked != likeStatus)
                    {
                        // Likes moves only when the state changed. For example, Likes 10 and not
                        // liked, back with true, gives 11 and liked; coming back with the same
                        // state leaves 10.
                        story.StatsModel.Likes += likeStatus ? 1 : -1;
                        story.IsLiked = likeStatus;
                    }
                    // The returned value is a total, so it replaces the count instead of being
                    // added.
                    story.StatsModel.Comments = comments;
                }
                else if (content != null)
                {
                    if (content.IsLiked != likeStatus)
                    {
                        content.StatsModel.Likes += likeStatus ? 1 : -1;
                        content.IsLiked = likeStatus;
                    }
                    content.StatsModel.Comments = comments;
                }
            }
            else if (parameters.TryGetValue(Parameters.Comments, out int newComments) && ContentDetails != null)
            {
                // The comments popup returns the number of comments added.
                ContentDetails.StatsModel.Comments += newComments;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Nothing is reported when loading failed and ContentDetails is null.
            if (ContentDetails != null)
            {
                // The list below updates its item only when all three values come back.
                if (_contentLikeStatus != ContentDetails.IsLiked || _commentsCount != ContentDetails.StatsModel.Comments)
                {
                    // Example: loaded with 3 comments and not liked, then the user adds 2. 5
                    // differs from 3, so Comments 5, LikeStatus false and this item's id are
                    // added.
                    parameters.Add(Parameters.Comments, ContentDetails.StatsModel.Comments);
                    parameters.Add(Parameters.LikeStatus, ContentDetails.IsLiked);
                    parameters.Add(Parameters.ContentId, ContentDetails.Id);
                }
            }
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // The three requests run at the same time.
                var detailsTask = _contentService.GetContentDetails(_contentId);
                var relatedContentTask = _contentService.GetRelatedContent(_contentId, 1, 4);
                var relatedStoriesTask = _contentService.GetRelatedStories(_contentId, 1, 4);

                // Details are awaited first. On failure the early return leaves the two related
                // tasks unread, and finally still hides the loader.
                var result = await detailsTask;
                if (!result.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                ContentDetails = result.Data;
                // Setting Challenge also raises HasChallenge.
                Challenge = ContentDetails.Challenge;

                // A streaming URL is preferred when present, as on the challenge page.
                var media = string.IsNullOrEmpty(ContentDetails.VideoStreamingUrl) ? ContentDetails.VideoUrl : ContentDetails.VideoStreamingUrl;
                VideoSource = media;
                // IsAudio reads ContentDetails, so it must come after the assignment above. For
                // audio, the chosen address becomes the src of an HTML audio element; for every
                // other type Audio is null.
                Audio = IsAudio ? new HtmlWebViewSource { Html = $"<html><body><audio controls src=\"{media}\"></audio></body></html>" } : null;

                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ContentDetailsPageOpened, new Dictionary<string, string>
                {
                    { "Id", _contentId.ToString() },
                    { "Name", ContentDetails.Title }
                });

                var relatedContent = await relatedContentTask;
                // Null Data leaves the list null, which HasRelatedContent treats as empty.
                RelatedContent = relatedContent.Data?.Results;

                var relatedStories = await relatedStoriesTask;
                RelatedStories = relatedStories.Data?.Results;

                // Baseline for the change check in OnNavigatedFrom.
                _contentLikeStatus = ContentDetails.IsLiked;
                // Recorded last, so a load that throws earlier leaves the baseline at false and 0.
                _commentsCount = ContentDetails.StatsModel.Comments;

                // The view mark is not awaited; the page does not wait on it.
                _contentService.MarkContentAsViewed(_contentId).FireAndForget();

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                // Any exception, including one from the related requests, sets the error state
                // even if the details are already shown.
                ErrorLoadingData = true;
            }
            finally
            {
                // Runs on success, failure and the early return alike, so the loader always goes
                // off about 100 ms later.
                await Task.Delay(100);
                ShowLoader = false;
            }
        }

        protected override async Task ExecuteReloadCommand()
        {
            // Cleared first so the error state does not stay visible while the reload runs.
            ErrorLoadingData = false;
            await LoadData();
        }

        private async Task ExecuteLikeCommand()
        {
            // One IsBusy flag serves every command here, so a tap while another command runs is
            // dropped, not queued.
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(LikeCommand)}");

            try
            {
                // Returning inside try still runs finally, so IsBusy is cleared for guests and
                // before loading.
                if (App.GuestUser || ContentDetails == null)
                    return;

                // Optimistic update, turned back if the request fails.
                ContentDetails.IsLiked = !ContentDetails.IsLiked;
                // Likes follows the new state: liking at 10 gives 11. On failure the flip below
                // reverses it and applies -1, back to 10.
                ContentDetails.StatsModel.Likes += ContentDetails.IsLiked ? 1 : -1;

                var result = await _contentService.LikeContent(ContentDetails.Id, ContentDetails.IsLiked);

                if (!result.IsRequestSuccessful)
                {
                    ContentDetails.IsLiked = !ContentDetails.IsLiked;
                    ContentDetails.StatsModel.Likes += ContentDetails.IsLiked ? 1 : -1;

                    // The server's message is shown as the toast text, with an empty title and
                    // button texts.
                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
                }
                else
                {
                    App.FirebaseAnalyticsService.LogEvent(ContentDetails.IsLiked ? AnalyticsEvents.LikedContent : AnalyticsEvents.UnLikedContent);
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

        private async Task ExecuteCommentsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(CommentsCommand)}");

            try
            {
                var navParams = new NavigationParameters
                {
                    { Parameters.Id, ContentDetails.Id },
                    { Parameters.ContentType, ContentTypeComment.Content }
                };

                // When the popup closes, the comment count it returns is added in OnNavigatedTo.
                await NavigationService.NavigateAsync(Pages.CommentsPopupPage, navParams);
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

        private async Task ExecuteDownloadCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(DownloadCommand)}");

            try
            {
                if (!HasDownload)
                    return;

                ShowLoading = true;

                var url = ContentDetails.Download;
                // The file name is the last segment of the address path, without any query: a path
                // ending in /files/guide.pdf gives guide.pdf. The Uri constructor throws on a
                // relative or malformed address, and the catch logs that.
                var fileName = Path.GetFileName(new Uri(url).LocalPath);

                // DownloadFile returns false on failure, which shows the error toast; an exception
                // goes to the catch instead.
                if (await _fileDownloadService.DownloadFile(url, fileName))
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.FileDownloaded, "File", fileName);
                else
                    _toastService.ShowToast(ToastType.Error, "Error", "Failed downloading the file.", "", "", "\uF071");
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Both flags are reset here, so every early return and exception still ends the
                // download state.
                ShowLoading = false;
                IsBusy = false;
            }
        }

        private async Task ExecuteNavigateToChallengeCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(NavigateToChallengeCommand)}");

            try
            {
                var param = new NavigationParameters();
                param.Add(Parameters.ChallengeId, Challenge.Id);

                await NavigationService.NavigateAsync(Pages.ChallengeDetailsPage, param);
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

            App.Logger.Log($"Triggered {nameof(OpenContentDetailsCommand)}");

            try
            {
                var param = new NavigationParameters();
                param.Add(Parameters.ContentId, id);

                // Pushes another instance of this page for the related item. On the way back, this
                // instance receives that item's LikeStatus, Comments and ContentId.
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

        private async Task ExecuteNavigateToStoryDetailsCommand(int id)
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(NavigateToStoryDetailsCommand)}");

            try
            {
                var param = new NavigationParameters();
                param.Add(Parameters.StoryId, id);

                // On return, OnNavigatedTo matches any StoryId handed back against RelatedStories.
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

        private async Task ExecuteLikeStoryCommand(int id)
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(LikeStoryCommand)}");

            try
            {
                if (App.GuestUser)
                    return;

                // The id comes from the tapped card, so it is looked up in the list shown on this
                // page.
                var story = RelatedStories.FirstOrDefault(x => x.Id == id);

                // Optimistic update, turned back if the request fails.
                story.IsLiked = !story.IsLiked;
                // Same optimistic pattern as ExecuteLikeCommand: flip, adjust Likes by one, and
                // reverse both on failure.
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
                    // The event name follows the final like state after a successful request.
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
    }
}
