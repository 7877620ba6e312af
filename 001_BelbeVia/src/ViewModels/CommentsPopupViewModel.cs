/*
 * Shows the comments of a content item or a story, chosen by an id and a type passed in
 * navigation, and lets the user post new ones. Initialize reads both parameters and starts
 * LoadData in the background. LoadData fetches the first page of 20 comments and the user's
 * profile. Saving posts through the service that matches the type and, on success, puts a locally
 * built copy at the top of the list. LoadMore appends the next page, and leaving the page passes
 * the id and the number of comments posted back to the previous page.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using BelbeVia.Helpers;

namespace BelbeVia.ViewModels
{
	public class CommentsPopupViewModel : BaseViewModel
	{
		private readonly IToastService _toastService;
		private readonly IAccountService _accountService;
		private readonly IContentService _contentService;
		private readonly IStoriesService _storiesService;

		public CommentsPopupViewModel(INavigationService navigationService, 
			IStoriesService storiesService,
			IContentService contentService,
            IAccountService accountService,
			IToastService toastService) : base (navigationService)
		{
			_contentService = contentService;
			_storiesService = storiesService;
            _toastService = toastService;
            _accountService = accountService;

            ExitCommand = new Command(async () => await ExecuteExitCommand());
			SaveCommentCommand = new Command(async () => await ExecuteSaveCommentCommand());
			LoadMoreCommand = new Command(async () => await ExecuteLoadMoreCommand());
        }

		#region -- Public properties --

		public ICommand ExitCommand { get; }
		public ICommand SaveCommentCommand { get; }
		public ICommand LoadMoreCommand { get; }

		private ObservableCollection<Comment> _comments;
		public ObservableCollection<Comment> Comments
		{
			get => _comments;
			set => SetProperty(ref _comments, value);
		}

		private string _newComment;
		public string NewComment
		{
			get => _newComment;
			set => SetProperty(ref _newComment, value);
		}
		/// <summary>
		/// Decides whether the story service or the content service is called; a value that is
		/// neither leaves every request skipped.
		/// </summary>
		ContentTypeComment _contentType;
		int _id;
        /// <summary>
        /// Filled by LoadData from the profile and used as the author of each comment inserted
        /// locally after a save.
        /// </summary>
        UserProfile _user;
        ImageSource _userImage;
        public ImageSource UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }
		/// <summary>
		/// Starts at the total reported by the server and grows by one for each comment saved here,
		/// without reloading.
		/// </summary>
		int _count;
		public int Count
		{
			get => _count;
			set => SetProperty(ref _count, value);
		}
		bool _canComment;
		public bool CanComment
		{
			get => _canComment;
			set => SetProperty(ref _canComment, value);
		}
		/// <summary>
		/// Counts only the comments saved during this visit; OnNavigatedFrom sends it back.
		/// </summary>
		int _newCommentsCount;
		#endregion

		public override void Initialize(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// Both parameters must be present, or LoadData never starts and ErrorLoadingData is
			// set instead. FireAndForget lets Initialize return before any data arrives.
			if (parameters.TryGetValue(Parameters.Id, out _id) &&
				parameters.TryGetValue(Parameters.ContentType, out _contentType))
				LoadData().FireAndForget();
			else
				ErrorLoadingData = true;

			// Guests cannot comment, and on Android CanComment is forced to false whatever the
			// guest state.
			CanComment = !App.GuestUser;
			if (Device.RuntimePlatform == Device.Android)
				CanComment = false;
		}


		public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

			App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.CommentsPageOpened);
            // After two successful saves, the previous page receives 2 here along with the same id
            // it sent.
            parameters.Add(Parameters.Comments, _newCommentsCount);
            parameters.Add(Parameters.Id, _id);
		}

		#region -- Private helpers --

		private async Task LoadData()
		{
			try
			{
				if (_contentType == ContentTypeComment.Content)
				{
					// Page numbers start at 1 with 20 comments per page; on failure Comments keeps
					// its earlier value.
					var result = await _contentService.GetComments(_id, 1, 20);
					if (result.IsRequestSuccessful)
					{
						Comments = new ObservableCollection<Comment>(result.Data.Results);
						Count = result.Data.Total;
					}
				}
                else if (_contentType == ContentTypeComment.Story)
                {
					var result = await _storiesService.GetComments(_id, 1, 20);
					if (result.IsRequestSuccessful)
					{
						Comments = new ObservableCollection<Comment>(result.Data.Results);
						Count = result.Data.Total;
					}
                }
				// Reset even when the request failed, so the next LoadMore always asks for page 2.
				_currentPage = 1;

                var profile = await _accountService.GetUserProfile();
                if (profile != null && profile.IsRequestSuccessful)
                { 
                    _user = profile.Data;
                    UserImage = profile.Data.Image;
                }
			}
			catch (Exception ex)
			{
				LoggerExtensions.Log(ex);
			}
		}

		private async Task ExecuteExitCommand()
		{
			// The same IsBusy flag guards saving, so exit and save cannot run at once.
			if (IsBusy)
				return;

			IsBusy = true;
			App.Logger.Log("Triggered ExitCommand");

			try
			{
				await NavigationService.GoBackAsync();
			}
			catch (Exception ex)
			{
				LoggerExtensions.Log(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}
        async Task ExecuteSaveCommentCommand()
		{
			if (IsBusy) return;

			IsBusy = true;
			App.Logger.Log("Triggered SaveCommentCommand");

			try
			{
				// Returning here still runs the finally block, so IsBusy is cleared.
				if (string.IsNullOrEmpty(NewComment))
					return;

				// A failed default, so a type matching neither branch below takes the error path.
				var result = new RequestResult<object>() { IsRequestSuccessful = false };

                var comment = new Comment
                {
                    DateCreated = DateTime.UtcNow,
                    PostedBy = new Author
                    {
                        DisplayName = $"{_user.FirstName} {_user.LastName}",
                        Image = _user.Image
                    },
                    Message = NewComment,                    
				};
				NewComment = "";

                if (_contentType == ContentTypeComment.Story)
				    result = await _storiesService.SaveComment(_id, comment.Message);
                else if (_contentType == ContentTypeComment.Content)
                    result = await _contentService.SaveComment(_id, comment.Message);

				if (!result.IsRequestSuccessful)
				{
					_toastService.ShowToast(Enums.ToastType.Error, "Error", result.ResponseMessage);
					NewComment = comment.Message;
					return;
				}
				App.FirebaseAnalyticsService.LogEvent(_contentType == ContentTypeComment.Content ? AnalyticsEvents.NewCommentContent : AnalyticsEvents.NewCommentStory);

				// Index 0 puts the newest comment first, matching the local timestamp set above.
				Comments.Insert(0, comment);
				Count = Count + 1;
				_newCommentsCount++;

				ForceReload = true;
			}
			catch (Exception ex)
			{
				LoggerExtensions.Log(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// The last page appended to Comments; LoadMore asks for the one after it.
		/// </summary>
		int _currentPage;
		bool _loadMoreInProgress;

		async Task ExecuteLoadMoreCommand()
		{
			// Uses its own flag rather than IsBusy, so paging neither blocks nor waits on save or
			// exit.
			if (_loadMoreInProgress)
				return;

			_loadMoreInProgress = true;

			try
			{
				if (_contentType == ContentTypeComment.Content)
				{
					// The counter moves only on success, so a failed page is asked for again next
					// time: after page 1 a failure leaves it at 1 and page 2 is requested again.
					var result = await _contentService.GetComments(_id, _currentPage + 1, 20);
					if (result.IsRequestSuccessful)
					{
						foreach (var c in result.Data.Results)
							Comments.Add(c);
						_currentPage++;
					}
				}
				else if (_contentType == ContentTypeComment.Story)
				{
					var result = await _storiesService.GetComments(_id, _currentPage + 1, 20);
					if (result.IsRequestSuccessful)
					{
						foreach (var c in result.Data.Results)
							Comments.Add(c);
						_currentPage++;
					}
				}
			}
			catch (Exception ex)
			{
				LoggerExtensions.Log(ex);
			}
			finally
            {
				_loadMoreInProgress = false;
			}
		}

		#endregion
	}
}
