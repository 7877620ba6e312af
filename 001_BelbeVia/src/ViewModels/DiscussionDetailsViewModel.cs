/*
 * A view model for one group discussion with its paged comments, where the user can like the
 * discussion, load more comments, and post comments or replies. Initialize reads the group and
 * discussion ids, disables commenting for guest users and starts LoadData, which requests the
 * discussion and the first page of comments at the same time and then loads the user profile. The
 * like state at load time and a count of newly posted comments are compared when leaving, and
 * OnNavigatedFrom passes them back to the previous page only when something changed. Paging uses
 * its own in-progress flag rather than IsBusy, so it neither blocks nor is blocked by the other
 * commands. Reply mode is held in ParentComment and IsReplyOn, and the save command posts under
 * ParentComment when one is set.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class DiscussionDetailsViewModel : BaseViewModel
    {
        private readonly IGroupsService _groupsService;
        private readonly IToastService _toastService;
        private readonly IAccountService _accountService;
        /// <summary>
        /// The last comment page loaded, counting from 1; LoadMoreData advances it and steps back
        /// on a failed request.
        /// </summary>
        private int _pageNumber = 1;
        public ICommand LikeDiscussionCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand SaveCommentCommand { get; }
        public ICommand ReplyCommand { get; }
        public ICommand CancelReplyCommand { get; }
        public ICommand ShowRepliesCommand { get; }
        private Discussion _discussion;

        public Discussion Discussion
        {
            get => _discussion;
            set => SetProperty(ref _discussion, value);
        }

        private int _groupId;
        private ObservableCollection<Comment> _comments;
        private bool _loadMoreInProgress;
        /// <summary>
        /// The server's total comment count, compared with Comments.Count to tell when every page
        /// is loaded.
        /// </summary>
        private int _commentsTotal;
        private bool _canComment;
        private string _newComment;
        private UserProfile _user;
        private ImageSource _userImage;
        /// <summary>
        /// Counts comments saved during this visit; a value above zero makes OnNavigatedFrom report
        /// back.
        /// </summary>
        private int _newCommentsCount;
        /// <summary>
        /// The Liked value captured at load time, so leaving can tell whether the like state
        /// changed.
        /// </summary>
        private bool _likeStatus;
        private Comment _parentComment;
        private bool _isReplyOn;
        private int _discussionId;

        public ObservableCollection<Comment> Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        public bool CanComment
        {
            get => _canComment;
            set => SetProperty(ref _canComment, value);
        }

        public string NewComment
        {
            get => _newComment;
            set => SetProperty(ref _newComment, value);
        }

        public ImageSource UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        public Comment ParentComment
        {
            get => _parentComment;
            set => SetProperty(ref _parentComment, value);
        }

        public bool IsReplyOn
        {
            get => _isReplyOn;
            set => SetProperty(ref _isReplyOn, value);
        }

        public DiscussionDetailsViewModel(INavigationService navigationService, IGroupsService groupsService,
            IToastService toastService, IAccountService accountService) : base(
            navigationService)
        {
            _groupsService = groupsService;
            _toastService = toastService;
            _accountService = accountService;
            LikeDiscussionCommand = new Command<int>(async (discussionId) => await ExecuteLikeDiscussionCommand(discussionId));
            LoadMoreCommand = new Command(async () => await LoadMoreData());
            SaveCommentCommand = new Command(async () => await ExecuteSaveCommentCommand());
            ReplyCommand = new Command<int>(parentCommentId => ExecuteReplyCommand(parentCommentId));
            CancelReplyCommand = new Command(() => ExecuteCancelReplyCommand());
            ShowRepliesCommand = new Command<int>(async (commentId) => await ExecuteShowRepliesCommand(commentId));
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Missing parameters leave the ids at 0, and the requests in LoadData are then made
            // with those values.
            parameters.TryGetValue(Parameters.GroupId, out _groupId);
            parameters.TryGetValue(Parameters.DiscussionId, out _discussionId);
            CanComment = !App.GuestUser;
            LoadData().FireAndForget();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            if (Discussion != null)
            {
                // For example, unliked at load and liked now adds the three parameters; liking
                // then unliking again with no new comments adds nothing.
                if (_likeStatus != Discussion.Liked || _newCommentsCount > 0)
                {
                    parameters.Add(Parameters.DiscussionId, Discussion.Id);
                    parameters.Add(Parameters.LikeStatus, Discussion.Liked);
                    parameters.Add(Parameters.Comments, _newCommentsCount);
                }
            }
        }

        #region Private Methods

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                // Both tasks start before either is awaited, so the two requests run at the same
                // time; the comments request uses the id from the parameters, while later calls
                // use the loaded Discussion's Id.
                var resultTask = _groupsService.GetDiscussion(_groupId, _discussionId);
                var commentsTask = _groupsService.GetGroupResourceComments(_groupId, _discussionId, 1);

                var result = await resultTask;
                if (!result.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // The first gallery photo is marked selected so a gallery starts on its first
                // image; a null or empty gallery is skipped.
                if (result.Data.PhotoGallery?.Any() ?? false)
                {
                    result.Data.PhotoGallery.First().IsSelected = true;
                }

                Discussion = result.Data;
                _likeStatus = Discussion.Liked;

                var commentsResult = await commentsTask;
                if (!commentsResult.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // Replaces the collection and resets _pageNumber, so a reload followed by
                // load-more continues from page 2.
                Comments = new ObservableCollection<Comment>(commentsResult.Data.Results);
                _pageNumber = 1;
                _commentsTotal = commentsResult.Data.Total;

                var userProfileResult = await _accountService.GetUserProfile();
                // A missing profile does not fail the load; _user stays null, and
                // ExecuteSaveCommentCommand then leaves the author details empty.
                if (userProfileResult != null && userProfileResult.IsRequestSuccessful)
                {
                    _user = userProfileResult.Data;
                    UserImage = userProfileResult.Data.Image;
                }

                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                e.Log();
                ErrorLoadingData = true;
            }
            finally
            {
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Reload runs the full load again, which resets the comments to page 1.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            await LoadData();
        }

        private async Task ExecuteLikeDiscussionCommand(int discussionId)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered LikeDiscussionCommand");

            try
            {
                // The request carries the loaded discussion's id, not the one bound to the
                // command.
                var result = await _groupsService.LikeDiscussion(_groupId, _discussion.Id);

                if (result.IsRequestSuccessful)
                {
                    // The local state flips only after the server confirms, and the count moves by
                    // one, so 5 likes become 6 on like and 4 on unlike.
                    Discussion.Liked = !Discussion.Liked;

                    Discussion.Stats.Likes += Discussion.Liked ? 1 : -1;
                    App.FirebaseAnalyticsService.LogEvent(Discussion.Liked
                        ? AnalyticsEvents.LikedDiscussion
                        : AnalyticsEvents.UnLikedDiscussion);
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage);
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

        private async Task LoadMoreData()
        {
            if (_loadMoreInProgress)
                return;

            _loadMoreInProgress = true;
            try
            {
                // Stops once every comment is shown, for example when the total is 25 and 25 are
                // loaded.
                if (_commentsTotal == Comments.Count)
                    return;

                // The page number is raised before the request and lowered again on failure, so
                // the next scroll asks for the same page.
                _pageNumber += 1;
                var commentsResult = await _groupsService.GetGroupResourceComments(_groupId, _discussion.Id, _pageNumber);
                if (commentsResult == null || !commentsResult.IsRequestSuccessful)
                {
                    _pageNumber -= 1;
                    return;
                }

                foreach (var item in commentsResult.Data.Results)
                {
                    Comments.Add(item);
                }

                // The total is refreshed from each page in case comments were added or removed
                // meanwhile.
                _commentsTotal = commentsResult.Data.Total;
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

        private async Task ExecuteSaveCommentCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered SaveCommentCommand");

            try
            {
                // Only null or empty text is refused; the early return still passes through the
                // finally block that clears IsBusy.
                if (string.IsNullOrEmpty(NewComment))
                    return;

                // Built locally from the current user's details so the new comment can be shown
                // without fetching the list again; with no loaded profile the author name is just
                // a space.
                var comment = new Comment
                {
                    DateCreated = DateTime.UtcNow,
                    PostedBy = new Author
                    {
                        DisplayName = $"{_user?.FirstName} {_user?.LastName}",
                        Image = _user?.Image
                    },
                    Message = NewComment
                };
                var result = await _groupsService.SaveComment(_groupId, _discussion.Id, NewComment, ParentComment?.Id);
                // The input is cleared before the result is checked, and a failed save puts the
                // text back from comment.Message so nothing typed is lost.
                NewComment = "";

                if (!result.IsRequestSuccessful)
                {
                    _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage, "", "", "");
                    NewComment = comment.Message;
                    return;
                }

                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.NewDiscussionComment);

                // The id assigned by the server replaces the default one, and an empty Replies
                // collection is ready for later replies.
                comment.Id = result.Data.Id;
                comment.Replies = new ObservableCollection<Comment>();
                // A reply goes to the top of its parent's replies, which are then marked present
                // and expanded; a top-level comment goes to the top of the main list.
                if (ParentComment != null)
                {
                    ParentComment.Replies.Insert(0, comment);
                    ParentComment.HasReplies = true;
                    ParentComment.ShowReplies = true;
                }
                else
                {
                    Comments.Insert(0, comment);
                }

                _newCommentsCount++;
                ForceReload = true;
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

        private void ExecuteReplyCommand(int parentCommentId)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered ReplyCommand");

            try
            {
                // Only top-level comments are searched, so an unknown id leaves ParentComment null
                // while reply mode is still switched on, and the next save then posts a top-level
                // comment.
                ParentComment = Comments.FirstOrDefault(x => x.Id == parentCommentId);
                IsReplyOn = true;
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

        private void ExecuteCancelReplyCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered CancelReplyCommand");

            try
            {
                // Clearing ParentComment makes the next save post a top-level comment.
                ParentComment = null;
                IsReplyOn = false;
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

        private async Task ExecuteShowRepliesCommand(int commentId)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered ShowRepliesCommand");

            try
            {
                // Toggles the expanded state of a top-level comment's replies; nested comments are
                // not searched.
                var comment = Comments.FirstOrDefault(x => x.Id == commentId);
                comment.ShowReplies = !comment.ShowReplies;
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

        #endregion Private Methods
    }
}
