/*
 * Backs a paged content list that is opened either for a category or for an interest tag.
 * OnNavigatedTo picks the filter from the navigation parameters and starts an unawaited load of
 * page 1, ten items per page. LoadMoreCommand then appends later pages to the same Items
 * collection until its count matches the server total. When the details page navigates back, the
 * like flag and counts it returns are written onto CurrentItem. The tap and like commands share
 * the base IsBusy flag, so while one runs the other returns at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using BelbeVia.Enums;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class ContentListPageViewModel : BaseViewModel
    {
        private readonly IContentService _contentService;
        private readonly IToastService _toastService;

        private string _name;
        /// <summary>
        /// Default sort, kept when navigation carries no category; a category replaces it with the
        /// result of ConvertToSort.
        /// </summary>
        private string sortBy = "NEWEST";
        private ObservableCollection<Models.Ui.Content> _items;
        private Models.Ui.Content _currentItem;
        /// <summary>
        /// Stays null unless an interest was passed, and is handed to GetContent as is on every
        /// request.
        /// </summary>
        private int[] tagIds;
        private int _contentTotal;
        /// <summary>
        /// Number of the last page fetched; it starts at 1 because LoadData always requests page 1.
        /// </summary>
        private int _pageNumber = 1;
        /// <summary>
        /// Keeps overlapping LoadMoreData calls from requesting the same next page twice, since the
        /// command can fire again before the previous request finishes.
        /// </summary>
        private bool _loadMoreInProgress;
        private string _noDataText;
        private bool _isEmpty;

        public ContentListPageViewModel(INavigationService navigationService,
                                        IContentService contentService,
                                        IToastService toastService) : base(navigationService)
        {
            _contentService = contentService;
            _toastService = toastService;
            ContentTappedCommand = new Command<Models.Ui.Content>(async (content) => await ExecuteContentTappedCommand(content));
            LikeCommand = new Command<int>(async (id) => await ExecuteLikeCommand(id));
            LoadMoreCommand = new Command(async () => await LoadMoreData());
        }

        public ICommand ContentTappedCommand { get; }
        public ICommand LikeCommand { get; }
        public ICommand LoadMoreCommand { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public ObservableCollection<Models.Ui.Content> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public Models.Ui.Content CurrentItem
        {
            get => _currentItem;
            set => SetProperty(ref _currentItem, value);
        }

        public string NoDataText
        {
            get => _noDataText;
            set => SetProperty(ref _noDataText, value);
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetProperty(ref _isEmpty, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ContentListPageOpened);

            // Returning from another page does not reload the list; only the item the user came
            // back from is updated.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) && parameters.TryGetValue(Parameters.ContentId, out int id) && parameters.TryGetValue(Parameters.Comments, out int commentsCount))
                {
                    // Likes change only when the flag actually differs. For example, Likes 4 with
                    // IsLiked false and a returned status of true gives 5, while an unchanged
                    // status leaves the count alone.
                    if(CurrentItem.IsLiked != likeStatus)
                    {
                        CurrentItem.StatsModel.Likes += likeStatus ? 1 : - 1;
                        CurrentItem.IsLiked = likeStatus;
                    }
                    CurrentItem.StatsModel.Comments = commentsCount;
                }
                return;
            }

            // A category wins over a tag. If neither is present, the load runs with the current
            // Name, sortBy and tagIds.
            if (parameters.TryGetValue(Parameters.SelectedCategory, out Models.Ui.Category category))
            {
                Name = category.Text;
                sortBy = ConvertToSort(category.ContentFilter);
            }
            else if (parameters.TryGetValue(Parameters.Tag, out Interest intereset))
            {
                Name = intereset.Name;
                tagIds = new [] { intereset.Id };
                NoDataText = $"There is not any content for the {Name} interest at this time. Please check back later.";
            }

            // Not awaited because OnNavigatedTo is synchronous; failures show up through
            // ErrorLoadingData, which LoadData sets itself.
            LoadData().FireAndForget();
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                var response = await _contentService.GetContent(tagIds, sortBy, 1, 10);

                if (!response.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // An empty first page sets IsEmpty, but Items is still replaced so the view binds
                // to an empty collection.
                IsEmpty = !response.Data.Results.Any();
                Items = new ObservableCollection<Models.Ui.Content>(response.Data.Results);
                // The server total is what LoadMoreData compares against to know when to stop
                // paging.
                _contentTotal = response.Data.Total;
                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ErrorLoadingData = true;
                ex.Log();
            }
            finally
            {
                ShowLoader = false;
            }
        }

        private async Task LoadMoreData()
        {
            if(_loadMoreInProgress)
                return;

            _loadMoreInProgress = true;

            try
            {
                // Stops once every item is loaded. For example, with a total of 23, pages 1 to 3
                // give 10 + 10 + 3 = 23 items, so no fourth request is made.
                if(_contentTotal == Items.Count)
                    return;

                // The page number is raised before the request and lowered again on failure, so
                // the next scroll retries the same page.
                _pageNumber++;

                var response = await _contentService.GetContent(tagIds, sortBy, _pageNumber, 10);

                if (response == null || !response.IsRequestSuccessful)
                {
                    _pageNumber--;
                    return;
                }

                foreach (var result in response.Data.Results)
                {
                    Items.Add(result);
                }

                // Refreshed on every page so that a total which changes on the server still ends
                // paging correctly.
                _contentTotal = response.Data.Total;
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                _loadMoreInProgress = false;
            }
        }

        /// <summary>
        /// The IsBusy guard drops repeated taps while a navigation is still in progress.
        /// </summary>
        private async Task ExecuteContentTappedCommand(Models.Ui.Content content)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered ContentTappedCommand");

            try
            {
                var navParams = new NavigationParameters
                {
                    { Parameters.ContentId, content.Id }
                };
                await NavigationService.NavigateAsync(Pages.ContentDetailsPage, navParams);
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
        /// ThisWeek has no sort value of its own here and is sent as the name of Newest. Every
        /// other filter is sent as its own enum name.
        /// </summary>
        private string ConvertToSort(ContentFilterType contentFilter)
        {
            return contentFilter switch
            {
                ContentFilterType.ThisWeek => ContentFilterType.Newest.ToString(),
                _ => contentFilter.ToString()
            };
        }

        private async Task ExecuteLikeCommand(int id)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered LikeCommand");

            try
            {
                // Guests get no like toggle; the finally block still clears IsBusy.
                if (App.GuestUser)
                    return;

                var item = Items.FirstOrDefault(x => x.Id == id);
                // The flag and count are flipped before the server call, so the view updates at
                // once without waiting for the response.
                item.IsLiked = !item.IsLiked;
                item.StatsModel.Likes += item.IsLiked ? 1 : - 1;

                var response = await _contentService.LikeContent(id, item.IsLiked);
                if (!response.IsRequestSuccessful)
                {
                    // A failed request flips the flag and count back. For example, Likes 5 becomes
                    // 6 on like, then returns to 5, and a toast shows the server's message.
                    item.IsLiked = !item.IsLiked;
                    item.StatsModel.Likes += item.IsLiked ? 1 : - 1;
                    App.FirebaseAnalyticsService.LogEvent(item.IsLiked ? AnalyticsEvents.LikedContent : AnalyticsEvents.UnLikedContent);
                    _toastService.ShowToast(ToastType.Error, "", response.ResponseMessage, "", "", "\uF071");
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
