/*
 * Drives a group's details screen. LoadData starts five service requests at once: group details,
 * the first page of discussions, the first ten members, organizations and the user profile. It
 * then awaits them in turn and copies the results into bindable properties. Items is the one
 * collection the list shows, and SelectedIndex decides its content: discussions at 0, members at
 * 2, and empty otherwise. Commands open other pages with the group id, and OnNavigatedTo uses the
 * values those pages send back to patch cached discussions in place. Join and leave go through the
 * service and then reload everything, and LoadMoreData appends further pages under its own guard
 * flag.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// ShowLoader, ErrorLoadingData, IsBusy, ForceReload and the reload hook are not declared in
    /// this class and come from BaseViewModel.
    /// </summary>
    public class GroupDetailsPageViewModel : BaseViewModel
    {
        private GroupDetails _group;
        /// <summary>
        /// Read from the navigation parameters in Initialize, then passed to every service call and
        /// every outgoing navigation.
        /// </summary>
        private int _groupId;
        /// <summary>
        /// Set by LoadData to the profile's tag ids, or to an empty list when the profile request
        /// fails or has no tags.
        /// </summary>
        private List<int> _userTags;
        private IAccountService _accountService;
        private IGroupsService _groupsService;
        private IToastService _toastService;
        /// <summary>
        /// Tab position. 0 puts discussions in Items, 2 puts members there, and any other value
        /// (LoadData can pick 1) leaves Items empty.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Starts as an empty list, so OnNavigatedTo, LoadMoreData and tab switches have a list to
        /// read before the first load finishes.
        /// </summary>
        private List<Discussion> _discussions = new List<Discussion>();
        private List<Member> _members = new List<Member>();
        /// <summary>
        /// Has no initializer, so it stays null until the organizations request succeeds, which is
        /// why HasOrganizations uses a null-conditional check.
        /// </summary>
        private List<Organization> _organizations;
        /// <summary>
        /// Page counters are 1-based and reset to 1 on every full load. LoadMoreData increments
        /// them before a request and decrements them again if the request fails.
        /// </summary>
        private int _discussionsCurrentPage = 1;
        private int _membersCurrentPage = 1;
        /// <summary>
        /// Server-reported totals. LoadMoreData stops paging once the loaded count equals them.
        /// </summary>
        private int _totalDiscussions;
        private int _totalMembers;

        private string _membersTitle;
        private string _organizationsTitle;
        private string _tagsTitle;

        private bool _filtersShown;
        private List<Interest> _selectedFilters = new List<Interest>();
        /// <summary>
        /// Kept apart from IsBusy, so scroll paging and the tap commands don't block each other.
        /// </summary>
        private bool _loadMoreInProgress;

        private string _groupJoinButtonText;

        private bool _showJoinText;

        private bool _hasOrganizations;

        /// <summary>
        /// Typed as object because it holds Discussion items or Member items depending on the
        /// selected tab.
        /// </summary>
        private ObservableCollection<object> _items = new ObservableCollection<object>();

        public GroupDetailsPageViewModel(INavigationService navigationService, IToastService toastService,
            IAccountService accountService, IGroupsService groupsService) : base(navigationService)
        {
            _accountService = accountService;
            _groupsService = groupsService;
            _toastService = toastService;

            // Each lambda awaits its handler, and each handler catches and logs its own
            // exceptions, so a failure does not escape the command.
            NewPostCommand = new Command<string>(async (message) => await ExecuteNewPostCommand(message));
            ContactLeadersCommand = new Command(async() => await ExecuteContactLeadersCommand());
            PrimaryButtonCommand = new Command(async() => await ExecutePrimaryButtonCommand());
            ToggleFiltersCommand = new Command(() => ExecuteToggleFiltersCommand());
            ChangeSelectedIndexCommand = new Command<int>((index) => ExecuteChangeSelectedIndexCommand(index));
            LikeDiscussionCommand = new Command<int>(async(discussionId) => await ExecuteLikeDiscussionCommand(discussionId));
            NavigateToDiscussionDetailsCommand = new Command<int>(async(discussionId) => await ExecuteNavigateToDiscussionDetailsCommand(discussionId));
            LoadMoreCommand = new Command(async () => await LoadMoreData());
            OptionsCommand = new Command<int?>(async (discussionId) => await ExecuteOptionsCommand(discussionId));
            OpenOrganizationCommand = new Command<int>(async(organizationId) => await ExecuteOpenOrganizationCommand(organizationId));
        }

        public ICommand NewPostCommand { get; }

        public ICommand LoadMoreCommand { get; }

        public ICommand ContactLeadersCommand { get; }

        public ICommand ToggleFiltersCommand { get; }

        public ICommand PrimaryButtonCommand { get; }

        public ICommand ChangeSelectedIndexCommand { get; }

        public ICommand LikeDiscussionCommand { get; }

        public ICommand NavigateToDiscussionDetailsCommand { get; }

        public ICommand OptionsCommand { get; }

        public ICommand OpenOrganizationCommand { get; }

        public string GroupJoinButtonText
        {
            get
            {
                return _groupJoinButtonText;
            }

            set
            {
                SetProperty(ref _groupJoinButtonText, value);
            }
        }

        /// <summary>
        /// Derived from the filter count. 0 gives "Filters", 1 gives "1 Filter" and 3 gives "3
        /// Filters".
        /// </summary>
        public string FiltersText => SelectedFilters.Count == 1 ? "1 Filter" : (SelectedFilters.Count >= 1 ? $"{SelectedFilters.Count} Filters" : "Filters");

        public bool FiltersShown
        {
            get
            {
                return _filtersShown;
            }

            set
            {
                SetProperty(ref _filtersShown, value);
            }
        }

        public List<Interest> SelectedFilters
        {
            get
            {
                return _selectedFilters;
            }

            set
            {
                SetProperty(ref _selectedFilters, value);
            }
        }

        public GroupDetails Group
        {
            get
            {
                return _group;
            }

            set
            {
                // GroupJoinButtonText, HasDiscussions and ShowNewPost are raised again because
                // they depend on the new group.
                SetProperty(ref _group, value, () => {
                    RaisePropertyChanged(nameof(GroupJoinButtonText));
                    RaisePropertyChanged(nameof(HasDiscussions));
                    RaisePropertyChanged(nameof(ShowNewPost));
                });
            }
        }

        public List<Discussion> Discussions
        {
            get
            {
                return _discussions;
            }

            set
            {
                SetProperty(ref _discussions, value);
            }
        }

        public ObservableCollection<object> Items
        {
            get
            {
                return _items;
            }

            set
            {
                SetProperty(ref _items, value);
            }
        }

        public List<Member> Members
        {
            get
            {
                return _members;
            }

            set
            {
                SetProperty(ref _members, value);
            }
        }

        public List<Organization> Organizations
        {
            get
            {
                return _organizations;
            }

            set
            {
                SetProperty(ref _organizations, value);
            }
        }

        public bool HasOrganizations
        {
            get
            {
                return _hasOrganizations;
            }

            set
            {
                SetProperty(ref _hasOrganizations, value);
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                SetProperty(ref _selectedIndex, value);
            }
        }

        public string MembersTitle
        {
            get
            {
                return _membersTitle;
            }

            set
            {
                SetProperty(ref _membersTitle, value);
            }
        }

        public string OrganizationsTitle
        {
            get
            {
                return _organizationsTitle;
            }

            set
            {
                SetProperty(ref _organizationsTitle, value);
            }
        }

        public string TagsTitle
        {
            get
            {
                return _tagsTitle;
            }

            set
            {
                SetProperty(ref _tagsTitle, value);
            }
        }

        /// <summary>
        /// False while Group is null, because a null count compared with &gt; 0 is false.
        /// </summary>
        public bool HasDiscussions => Group?.DiscussionsCount > 0;

        /// <summary>
        /// Only approved members see the new-post entry.
        /// </summary>
        public bool ShowNewPost => Group?.Status == UserGroupStatus.Approved;

        public bool ShowJoinText
        {
            get
            {
                return _showJoinText;
            }

            set
            {
                SetProperty(ref _showJoinText, value);
            }
        }

        /// <summary>
        /// The out parameter receives the default when the key is absent. LoadData is started
        /// without awaiting it, and it handles its own exceptions and the loader state.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            parameters.TryGetValue(Parameters.GroupId, out _groupId);

            LoadData().FireAndForget();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            parameters.TryGetValue(Parameters.CreateDiscussionSuccess, out bool createDiscussionSuccess);

            // A successful post from the add-story page triggers a full reload instead of a local
            // insert.
            if (createDiscussionSuccess)
            {
                ExecuteReloadCommand().FireAndForget();
            }

            // The three back-navigation branches are tried in order and only the first that
            // matches runs. This first one handles a return from discussion details carrying the
            // like status and the number of comments added there.
            if (parameters.GetNavigationMode() == NavigationMode.Back &&
                parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) &&
                parameters.TryGetValue(Parameters.DiscussionId, out int discussionId) &&
                parameters.TryGetValue(Parameters.Comments, out int comments))
            {
                var discussion = Discussions.FirstOrDefault(x => x.Id == discussionId);

                // The comment count is a delta, so a discussion showing 4 comments that returns
                // with 2 ends up at 6.
                discussion.Stats.Comments += comments;

                // Likes change only when the status differs from the cached one. Going from
                // unliked to liked turns 3 likes into 4, and an unchanged status leaves the count
                // alone.
                if (discussion.Liked != likeStatus)
                {
                    discussion.Liked = likeStatus;
                    discussion.Stats.Likes += likeStatus ? 1 : -1;
                }
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back &&
                parameters.TryGetValue(Parameters.NotificationEnabled, out bool notificationEnabled))
            {
                // The options popup sends back a notification flag. With a discussion id it sets
                // that discussion's inverted NotificationsDisabled flag, and without one it sets
                // the group-level setting.
                if (parameters.TryGetValue(Parameters.DiscussionId, out int discussId))
                {
                    var discussion = Discussions.FirstOrDefault(x => x.Id == discussId);
                    discussion.NotificationsDisabled = !notificationEnabled;
                }
                else
                {
                    Group.NotificationsEnabled = notificationEnabled;
                }
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back &&
                    parameters.TryGetValue(Parameters.DeleteStorySuccess, out bool deleteDiscussionSuccess) &&
                    parameters.TryGetValue(Parameters.DiscussionId, out int deletedDiscussionId))
            {
                if (deleteDiscussionSuccess)
                {
                    var discussion = Discussions.FirstOrDefault(x => x.Id == deletedDiscussionId);

                    Discussions.Remove(discussion);

                    // Items is its own collection built from Discussions, so the deleted entry is
                    // removed from both lists, but from Items only while the discussions tab is
                    // showing.
                    if (SelectedIndex == 0)
                    {
                        Items.Remove(discussion);
                    }

                    _toastService.ShowToast(ToastType.Success, "", "Discussion deleted!", "", "", "\uF00C");
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "", "Error deleting discussion!", "", "", "\uF071");
                }
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Passes this page's ForceReload flag to the page being navigated to, after a join or
            // leave has set it.
            parameters.Add(Parameters.ForceReload, ForceReload);
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                // All five requests start before any await so they run together. Results are then
                // awaited one by one in the order they are used below.
                var groupTask = _groupsService.GetGroupDetails(_groupId);
                var groupDiscussionsTask = _groupsService.GetGroupDiscussions(_groupId, 1);
                var groupMembersTask = _groupsService.GetGroupMembers(_groupId, 1, 10);
                var groupOrganizationsTask = _groupsService.GetGroupOrganizations(_groupId);
                var userDataTask = _accountService.GetUserProfile();

                var groupResult = await groupTask;

                // A failed group request ends the load at once, and the other tasks' results are
                // left unread.
                if (!groupResult.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    ShowLoader = false;

                    return;
                }

                Group = groupResult.Data;

                // Button text follows the status. WaitingApproval offers cancelling, and any
                // status other than Approved or WaitingApproval offers joining.
                if (Group.Status == UserGroupStatus.Approved)
                {
                    GroupJoinButtonText = "LEAVE THIS GROUP";
                }
                else if (Group.Status == UserGroupStatus.WaitingApproval)
                {
                    GroupJoinButtonText = "CANCEL REQUEST";
                }
                else
                {
                    GroupJoinButtonText = "JOIN THIS GROUP";
                }

                // True when discussions are disabled, or when a non-approved user sees a group
                // with discussions enabled that either has none or is "Closed". For NotJoined with
                // 5 discussions in an "Open" group, the result is false. HasDiscussions here reads
                // the Group just assigned.
                ShowJoinText = (Group.Status != UserGroupStatus.Approved && 
                    Group.DiscussionsEnabled && (!HasDiscussions || Group.PrivacyLevel == "Closed")) || !Group.DiscussionsEnabled;

                // A group with 0 interests gives "0 Tags" and one with 1 gives "1 Tag".
                TagsTitle = Group.Interests.Count == 1 ? "1 Tag" : $"{Group.Interests.Count} Tags";

                // Discussions are applied only when enabled or when the user is approved.
                // Otherwise that task still runs, but its result is never awaited.
                if (Group.DiscussionsEnabled || Group.Status == UserGroupStatus.Approved)
                {
                    var groupDiscussionsResult = await groupDiscussionsTask;

                    if (groupDiscussionsResult.IsRequestSuccessful)
                    {
                        // Marks the first photo of each non-empty gallery as selected before the
                        // list is shown.
                        groupDiscussionsResult.Data.Results.Where(x => x.PhotoGallery != null && x.PhotoGallery.Any()).ToList().ForEach(x => x.PhotoGallery.First().IsSelected = true);
                        _totalDiscussions = groupDiscussionsResult.Data.Total;
                        // Resets paging to page 1 and replaces the list, so LoadMoreData continues
                        // from this fresh first page. Items is rebuilt only when the discussions
                        // tab is visible.
                        _discussionsCurrentPage = 1;
                        Discussions = new List<Discussion>(groupDiscussionsResult.Data.Results);
                        if (SelectedIndex == 0)
                            Items = new ObservableCollection<object>(Discussions);
                    }
                }

                var groupMembersResult = await groupMembersTask;

                if (groupMembersResult.IsRequestSuccessful)
                {
                    // The service's result list becomes Members itself, and LoadMoreData later
                    // adds pages to that same list.
                    Members = groupMembersResult.Data.Results;
                    _totalMembers = groupMembersResult.Data.Total;
                    _membersCurrentPage = 1;
                    // Counts from the server total, not the loaded rows. A total of 37 with 10
                    // loaded reads "37 Members".
                    MembersTitle = _totalMembers == 1 ? "1 Member" : $"{_totalMembers} Members";
                    if (SelectedIndex == 2)
                        Items = new ObservableCollection<object>(Members);
                }

                var groupOrganizationsResult = await groupOrganizationsTask;

                if (groupOrganizationsResult.IsRequestSuccessful)
                {
                    Organizations = groupOrganizationsResult.Data.Results;
                    // Unlike members, this title counts the loaded list, since organizations are
                    // fetched without paging.
                    OrganizationsTitle = Organizations.Count == 1 ? "1 Organization" : $"{Organizations.Count} Organizations";
                }

                // False when the request failed and Organizations is still null, or when the list
                // is empty.
                HasOrganizations = Organizations?.Any() ?? false;

                var userDataResult = await userDataTask;

                if (userDataResult.IsRequestSuccessful && userDataResult.Data.TagIds.Any())
                {
                    _userTags = userDataResult.Data.TagIds;
                }
                else
                {
                    _userTags = new List<int>();
                }

                // Marking the group viewed is not awaited and does not delay the rest of the load.
                _groupsService.MarkGroupViewed(_groupId).FireAndForget();

                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.GroupDetailsPageOpened, new Dictionary<string, string>() { { "Id", _groupId.ToString() }, { "Name", Group?.Name } });

                ErrorLoadingData = false;

                // With discussions off, tab 0 would be empty. The view moves to tab 1 when there
                // is a description, interests or approval, and otherwise to the members tab 2.
                // Going through the tab command keeps Items consistent.
                if (!Group.DiscussionsEnabled)
                {
                    var index = Group.DisplayDescriptionToNonMembers || Group.HasInterests || Group.Status == UserGroupStatus.Approved ? 1 : 2;
                    ExecuteChangeSelectedIndexCommand(index);
                }
            }
            catch (Exception exc)
            {
                exc.Log();
                ErrorLoadingData = true;
            }
            finally
            {
                // Hides the loader on success, on exception and on the early return alike.
                ShowLoader = false;
            }
        }

        /// <summary>
        /// A reload is a complete LoadData: all five requests, page counters reset, and Items
        /// rebuilt for the current tab.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            await LoadData();
        }

        public async Task ExecuteNewPostCommand(string message)
        {
            // IsBusy is shared by the tap commands, so a tap made while another command is still
            // running is ignored rather than queued.
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(NewPostCommand)}");

            try
            {
                var parameters = new NavigationParameters
                {
                    {Parameters.GroupId, _groupId }
                };

                // Opens the add-story page modally for this group. A CreateDiscussionSuccess flag
                // on the way back makes OnNavigatedTo reload.
                await NavigationService.NavigateAsync(Pages.AddStoryPage, parameters, useModalNavigation: true, animated: true);
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecuteContactLeadersCommand()
        {
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ContactLeadersCommand)}");

            try
            {
                var parameters = new NavigationParameters
                {
                    {Parameters.GroupId, _groupId }
                };

                // Opens the contact popup for this group. Nothing comes back from it that this
                // class reads.
                await NavigationService.NavigateAsync(Pages.ContactLeadersPopup, parameters);
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecutePrimaryButtonCommand()
        {
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(PrimaryButtonCommand)}");

            try
            {
                // Only NotJoined joins. Any other status, including WaitingApproval, goes to
                // LeaveGroup, which is how a pending request is cancelled.
                if (Group.Status == UserGroupStatus.NotJoined)
                {
                    var result = await _groupsService.JoinGroup(_groupId);

                    if (!result.IsRequestSuccessful)
                    {
                        _toastService.ShowToast(ToastType.Error, $"Error", "Joining group failed, please try again later.", "", "", "\uF071");
                    }
                    else
                    {
                        // A successful join reports either a pending request or immediate
                        // membership, depending on the status the service returns.
                        if (result.Data.Status == UserGroupStatus.WaitingApproval)
                        {
                            _toastService.ShowToast(ToastType.Success, "The request for admission has been sent to the administrator of the group.", "", "", "", "\uF058");
                        }

                        if (result.Data.Status == UserGroupStatus.Approved)
                        {
                            _toastService.ShowToast(ToastType.Success, "You have joined this group.", "", "", "", "\uF058");
                        }
                    }

                    // Whatever the outcome, ForceReload is set and the full reload runs inside the
                    // IsBusy window. The new status then sets the button text, title and
                    // visibility flags.
                    RaisePropertyChanged(nameof(GroupJoinButtonText));

                    ForceReload = true;

                    await ExecuteReloadCommand();
                }
                else
                {
                    var result = await _groupsService.LeaveGroup(_groupId);

                    if (!result.IsRequestSuccessful)
                    {
                        _toastService.ShowToast(ToastType.Error, $"Error", "Leaving group failed, please try again later.", "", "", "\uF071");
                    }
                    else
                    {
                        _toastService.ShowToast(ToastType.Success, "You have left this group.", "", "", "", "\uF058");
                    }

                    RaisePropertyChanged(nameof(GroupJoinButtonText));

                    ForceReload = true;

                    // Leaving follows the join branch's sequence: toast, flag, then a full reload
                    // so the page reflects the new status.
                    await ExecuteReloadCommand();
                }
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteToggleFiltersCommand()
        {
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationsFilterOpened);

            // Only flips visibility. The selected filters are not read or changed here.
            FiltersShown = !FiltersShown;
        }

        /// <summary>
        /// Rebuilds Items from the cached lists without any network call. Going from 0 to 1 empties
        /// it, 2 to 0 loads discussions, 1 to 2 loads members, and 0 to 0 rebuilds discussions
        /// through the last branch.
        /// </summary>
        private void ExecuteChangeSelectedIndexCommand(int index)
        {
            if (SelectedIndex == 0 && index != 0)
            {
                if (index == 2)
                {
                    Items = new ObservableCollection<object>(Members);
                }
                else
                {
                    Items = new ObservableCollection<object>();
                }
            }
            else if (SelectedIndex == 2 && index != 2)
            {
                if (index == 0)
                {
                    Items = new ObservableCollection<object>(Discussions);
                }
                else
                {
                    Items = new ObservableCollection<object>();
                }
            }
            else
            {
                if (index == 0)
                {
                    Items = new ObservableCollection<object>(Discussions);
                }

                if (index == 2)
                {
                    Items = new ObservableCollection<object>(Members);
                }
            }

            // The index is updated only after Items has been replaced, so every branch above
            // compares against the old tab.
            SelectedIndex = index;
        }

        private async Task ExecuteLikeDiscussionCommand(int discussionId)
        {
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(LikeDiscussionCommand)}");

            try
            {
                // Local state changes only after the server confirms. The cached flag is then
                // flipped, and the count moves in the same direction.
                var result = await _groupsService.LikeDiscussion(_groupId, discussionId);

                if (result.IsRequestSuccessful)
                {
                    var discussion = Discussions.FirstOrDefault(x => x.Id == discussionId);

                    discussion.Liked = !discussion.Liked;
                    // Reads the flag just flipped, so liking turns 3 likes into 4 and unliking
                    // turns 4 back into 3.
                    discussion.Stats.Likes += discussion.Liked ? 1 : -1;

                    App.FirebaseAnalyticsService.LogEvent(discussion.Liked ? AnalyticsEvents.LikedDiscussion : AnalyticsEvents.UnLikedDiscussion);
                }
                else
                {
                    // The error toast shows the service's response message text.
                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
                }
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteNavigateToDiscussionDetailsCommand(int discussionId)
        {
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(NavigateToDiscussionDetailsCommand)}");

            try
            {
                var parameters = new NavigationParameters
                {
                    {Parameters.GroupId, _groupId },
                    {Parameters.DiscussionId, discussionId }
                };

                // Opens details modally with group and discussion ids. Its return values feed the
                // first branch of OnNavigatedTo.
                await NavigationService.NavigateAsync(Pages.DiscussionDetails, parameters, useModalNavigation: true, animated: true);
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadMoreData()
        {
            // A second trigger while a page is loading returns at once. The finally block clears
            // the flag, even after the early returns inside the try.
            if (_loadMoreInProgress) return;

            _loadMoreInProgress = true;

            try
            {
                if (SelectedIndex == 0)
                {
                    // Nothing more to fetch once the loaded count reaches the server total.
                    if (_totalDiscussions == Discussions.Count) return;

                    _discussionsCurrentPage++;

                    var discussionsResult = await _groupsService.GetGroupDiscussions(_groupId, _discussionsCurrentPage);

                    if (discussionsResult == null || !discussionsResult.IsRequestSuccessful)
                    {
                        // Rolling the counter back means the next trigger retries the same page
                        // instead of skipping it.
                        _discussionsCurrentPage--;
                        return;
                    }

                    foreach (var discussion in discussionsResult.Data.Results)
                    {
                        Discussions.Add(discussion);

                        // Checked after the await. If the tab changed during the request, only
                        // Discussions grows, and Items picks up the new entries the next time it
                        // is rebuilt from Discussions.
                        if (SelectedIndex == 0)
                        {
                            Items.Add(discussion);
                        }
                    }

                    // The total is refreshed from each response, so the stop check above uses the
                    // latest server figure.
                    _totalDiscussions = discussionsResult.Data.Total;
                }
                else if (SelectedIndex == 2)
                {
                    // Member paging mirrors discussion paging, with the same page size of 10 that
                    // LoadData uses for the first page.
                    if (_totalMembers == Members.Count) return;

                    _membersCurrentPage++;

                    var membersResult = await _groupsService.GetGroupMembers(_groupId, _membersCurrentPage, 10);

                    if (membersResult == null || !membersResult.IsRequestSuccessful)
                    {
                        _membersCurrentPage--;
                        return;
                    }

                    foreach (var member in membersResult.Data.Results)
                    {
                        Members.Add(member);

                        if (SelectedIndex == 2)
                        {
                            Items.Add(member);
                        }
                    }

                    _totalMembers = membersResult.Data.Total;
                }
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                _loadMoreInProgress = false;
            }
        }

        private async Task ExecuteOptionsCommand(int? discussionId)
        {
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(OptionsCommand)}");

            try
            {
                // A null id means the group-level options. The popup then gets the group's
                // notification setting and a null IsOwnDiscussion, while a discussion id sends
                // that discussion's inverted flag and CanDelete.
                var discussion = discussionId != null ? Discussions.FirstOrDefault(x => x.Id == discussionId) : null;

                var parameters = new NavigationParameters
                {
                    {Parameters.GroupId, _groupId },
                    {Parameters.DiscussionId, discussionId },
                    {Parameters.NotificationEnabled, discussion != null ? !discussion.NotificationsDisabled : Group.NotificationsEnabled },
                    {Parameters.IsOwnDiscussion, discussion?.CanDelete }
                };

                await NavigationService.NavigateAsync(Pages.OptionsPopup, parameters);
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteOpenOrganizationCommand(int organizationId)
        {
            if (IsBusy) { return; }
            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(OpenOrganizationCommand)}");

            try
            {
                var parameters = new NavigationParameters
                {
                    {Parameters.OrganizationId, organizationId }
                };

                // Opens the organization's details page modally, passing only its id.
                await NavigationService.NavigateAsync(Pages.OrganizationDetailsPage, parameters, useModalNavigation: true, animated: true);
            }
            catch (Exception exc)
            {
                exc.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
