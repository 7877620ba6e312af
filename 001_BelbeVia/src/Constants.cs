/*
 * Declares four static classes of public string fields, set when each class is first used: Pages,
 * Parameters, AnalyticsEvents and SecureStorageKeys. Nearly every value comes from nameof, so the
 * string equals the field's own identifier. Only two Pages entries use string literals instead.
 * The classes hold no behaviour and do not refer to one another; callers only read the fields.
 * Several names, such as ContentTabOpened, appear in more than one class with the same string
 * value.
 */
namespace BelbeVia
{
    /// <summary>
    /// nameof is evaluated at compile time, so renaming a field also changes its string. For
    /// example, renaming LoginPage to SignInPage changes the value from "LoginPage" to
    /// "SignInPage", which matters anywhere that string has been stored or is matched.
    /// </summary>
    public static class Pages
    {
        /// <summary>
        /// Pages.LoginPage evaluates to "LoginPage", and the other Pages entries work the same way
        /// except the two literals further down.
        /// </summary>
        public static string LoginPage = nameof(LoginPage);
        public static string MainTabbedPage = nameof(MainTabbedPage);
        public static string CreateAccountFlowPage = nameof(CreateAccountFlowPage);
        public static string UserLoginPage = nameof(UserLoginPage);
        public static string ForgotPasswordFlowPage = nameof(ForgotPasswordFlowPage);
        public static string InterestSelectionPage = nameof(InterestSelectionPage);
        public static string ContentListPage = nameof(ContentListPage);
        public static string ContentDetailsPage = nameof(ContentDetailsPage);
        public static string ChallengeDetailsPage = nameof(ChallengeDetailsPage);
        public static string StoryDetailsPage = nameof(StoryDetailsPage);
        public static string StoriesPage = nameof(StoriesPage);
        /// <summary>
        /// Uses a literal rather than nameof, so the value is "CommentsPopup" without the Page
        /// suffix, and it stays fixed if the field is renamed.
        /// </summary>
        public static string CommentsPopupPage = "CommentsPopup";
        public static string EditProfilePopup = nameof(EditProfilePopup);
        public static string SettingsPopup = nameof(SettingsPopup);
        public static string AccountInfoPopup = nameof(AccountInfoPopup);
        public static string ChangePasswordPage = nameof(ChangePasswordPage);
        public static string ManageInterestsPopup = nameof(ManageInterestsPopup);
        public static string AddStoryPage = nameof(AddStoryPage);
        public static string AddToChallengePopup = nameof(AddToChallengePopup);
        public static string AddTagsToStoryPopup = nameof(AddTagsToStoryPopup);
        public static string CreateNewChallengePage = nameof(CreateNewChallengePage);
        public static string SelectOrderingPopup = nameof(SelectOrderingPopup);
        public static string OnboardingFlowPage = nameof(OnboardingFlowPage);
        /// <summary>
        /// Another literal: the field is named ConfirmChallengePopupPage but holds
        /// "CompleteChallengePopupPage", so anything that matches by value must use the Complete
        /// spelling while code refers to the Confirm name.
        /// </summary>
        public static string ConfirmChallengePopupPage = "CompleteChallengePopupPage";
        public static string UncompleteChallengePopupPage = nameof(UncompleteChallengePopupPage);
        public static string NotificationsSettingsPopup = nameof(NotificationsSettingsPopup);
        public static string OptionsPopup = nameof(OptionsPopup);
        public static string HelpPopup = nameof(HelpPopup);
        public static string EventDetailsPage = nameof(EventDetailsPage);
        public static string OrganizationsPage = nameof(OrganizationsPage);
        public static string OrganizationDetailsPage = nameof(OrganizationDetailsPage);
        public static string AllGroupsPage = nameof(AllGroupsPage);
        public static string GroupDetailsPage = nameof(GroupDetailsPage);
        public static string DiscussionDetails = nameof(DiscussionDetails);
        public static string ContactLeadersPopup = nameof(ContactLeadersPopup);
        public static string SelectionPopup = nameof(SelectionPopup);
        public static string AllEventsPage = nameof(AllEventsPage);
    }

    /// <summary>
    /// Each value is the field name itself; for example, Parameters.ContentId is "ContentId".
    /// Because the strings differ, a value stored under one key is never found under another.
    /// </summary>
    public static class Parameters
    {
        public static string Interests = nameof(Interests);
        public static string SelectedCategory = nameof(SelectedCategory);
        public static string ContentId = nameof(ContentId);
        public static string Tag = nameof(Tag);
        public static string ChallengeId = nameof(ChallengeId);
        public static string StoryId = nameof(StoryId);
        public static string ForceReload = nameof(ForceReload);
        public static string Comments = nameof(Comments);
        public static string UserId = nameof(UserId);
        /// <summary>
        /// Challenge and ChallengeId are distinct keys, "Challenge" and "ChallengeId", that differ
        /// only by the Id suffix, so they never collide.
        /// </summary>
        public static string Challenge = nameof(Challenge);
        public static string IsNewStory = nameof(IsNewStory);
        public static string CreateStorySuccess = nameof(CreateStorySuccess);
        public static string ContentType = nameof(ContentType);
        /// <summary>
        /// Id is the most general key here and is a separate string from ContentId, StoryId,
        /// EventId and the other specific ids.
        /// </summary>
        public static string Id = nameof(Id);
        public static string IsRelatedStories = nameof(IsRelatedStories);
        public static string SelectedOrdering = nameof(SelectedOrdering);
        public static string ConfirmMarkAsIncomplete = nameof(ConfirmMarkAsIncomplete);
        public static string TakeMoreChallenges = nameof(TakeMoreChallenges);
        public static string AddStory = nameof(AddStory);
        public static string LikeStatus = nameof(LikeStatus);
        public static string DeleteStorySuccess = nameof(DeleteStorySuccess);
        public static string PopupText = nameof(PopupText);
        public static string ChallengeTab = nameof(ChallengeTab);
        public static string IsPersonalChallenge = nameof(IsPersonalChallenge);
        public static string Title = nameof(Title);
        public static string Text = nameof(Text);
        public static string EventId = nameof(EventId);
        public static string OrganizationId = nameof(OrganizationId);
        public static string GroupId = nameof(GroupId);
        /// <summary>
        /// Group and GroupId follow the same pattern as Challenge and ChallengeId: two different
        /// strings, "Group" and "GroupId".
        /// </summary>
        public static string Group = nameof(Group);
        public static string CreateDiscussionSuccess = nameof(CreateDiscussionSuccess);
        public static string DiscussionId = nameof(DiscussionId);
        public static string NotificationEnabled = nameof(NotificationEnabled);
        public static string IsOwnDiscussion = nameof(IsOwnDiscussion);
        public static string GoToPricingTab = nameof(GoToPricingTab);
        public static string Options = nameof(Options);
        public static string Selection = nameof(Selection);
        public static string StoryType = nameof(StoryType);
        public static string HasConfirmationButton = nameof(HasConfirmationButton);
        public static string DeleteAccountSuccess = nameof(DeleteAccountSuccess);
        public static string PresentAccountDeletionInfo = nameof(PresentAccountDeletionInfo);
        public static string HelpText = nameof(HelpText);
        public static string UploadVideoStoryStarted = nameof(UploadVideoStoryStarted);
    }

    /// <summary>
    /// Event names whose strings equal their field names; for example, AnalyticsEvents.GuestLogin
    /// is "GuestLogin". The entries before the region name actions such as likes, comments, logins
    /// and selections.
    /// </summary>
    public static class AnalyticsEvents
    {
        public static string GuestLogin = nameof(GuestLogin);
        public static string LikedContent = nameof(LikedContent);
        public static string UnLikedContent = nameof(UnLikedContent);
        public static string LikedStory = nameof(LikedStory);
        public static string UnLikedStory = nameof(UnLikedStory);
        public static string LikedDiscussion = nameof(LikedDiscussion);
        public static string UnLikedDiscussion = nameof(UnLikedDiscussion);
        public static string NewCommentContent = nameof(NewCommentContent);
        public static string NewCommentStory = nameof(NewCommentStory);
        public static string NewStory = nameof(NewStory);
        public static string NewPersonalChallenge = nameof(NewPersonalChallenge);
        public static string ChallengeStarted = nameof(ChallengeStarted);
        public static string ChallengeSkipped = nameof(ChallengeSkipped);
        public static string ChallengeCompleted = nameof(ChallengeCompleted);
        public static string StoryDeleted = nameof(StoryDeleted);
        public static string UserLogin = nameof(UserLogin);
        public static string FacebookLogin = nameof(FacebookLogin);
        public static string AppleLogin = nameof(AppleLogin);
        public static string AccountCreated = nameof(AccountCreated);
        public static string CategorySelected = nameof(CategorySelected);
        public static string InterestSelected = nameof(InterestSelected);
        public static string FileDownloaded = nameof(FileDownloaded);

        #region Page Views
        /// <summary>
        /// Region directives only fold the view in an editor. These fields are ordinary members of
        /// AnalyticsEvents and are read exactly like those above.
        /// </summary>
        public static string StartPageOpened = nameof(StartPageOpened);
        public static string LoginPageOpened = nameof(LoginPageOpened);
        public static string CreateAccountPageOpened = nameof(CreateAccountPageOpened);
        public static string ResetPasswordPageOpened = nameof(ResetPasswordPageOpened);
        public static string MainApplicationScreenOpened = nameof(MainApplicationScreenOpened);
        public static string HomeTabOpened = nameof(HomeTabOpened);
        public static string ContentTabOpened = nameof(ContentTabOpened);
        public static string ChallengesTabOpened = nameof(ChallengesTabOpened);
        public static string StoriesTabOpened = nameof(StoriesTabOpened);
        public static string ProfileTabOpened = nameof(ProfileTabOpened);
        public static string ContentDetailsPageOpened = nameof(ContentDetailsPageOpened);
        public static string StoryDetailsPageOpened = nameof(StoryDetailsPageOpened);
        public static string ChallengeDetailsPageOpened = nameof(ChallengeDetailsPageOpened);
        public static string ContentListPageOpened = nameof(ContentListPageOpened);
        public static string AddStoryPageOpened = nameof(AddStoryPageOpened);
        public static string AddChallengePageOpened = nameof(AddChallengePageOpened);
        public static string UserSettingsPageOpened = nameof(UserSettingsPageOpened);
        public static string CommentsPageOpened = nameof(CommentsPageOpened);
        public static string ContentSearchOpened = nameof(ContentSearchOpened);
        public static string ChallengesSearchOpened = nameof(ChallengesSearchOpened);
        public static string StoriesSearchOpened = nameof(StoriesSearchOpened);
        public static string ChallengesTabChanged = nameof(ChallengesTabChanged);
        public static string ChallengesFilterChange = nameof(ChallengesFilterChange);
        public static string OnboardingOpened = nameof(OnboardingOpened);
        public static string UserLoginPageOpened = nameof(UserLoginPageOpened);
        public static string EventDetailsPageOpened = nameof(EventDetailsPageOpened);
        public static string EventsTabOpened = nameof(EventDetailsPageOpened);
        public static string OrganizationsPageOpened = nameof(OrganizationsPageOpened);
        public static string OrganizationsSearchOpened = nameof(OrganizationsSearchOpened);
        public static string OrganizationsFilterOpened = nameof(OrganizationsFilterOpened);
        public static string OrganizationDetailsPageOpened = nameof(OrganizationDetailsPageOpened);
        public static string GroupsTabOpened = nameof(GroupsTabOpened);
        public static string GroupsSearchOpened = nameof(GroupsSearchOpened);
        public static string GroupDetailsPageOpened = nameof(GroupDetailsPageOpened);
        public static string AddNewDiscussionOpened = nameof(AddNewDiscussionOpened);
        public static string NewDiscussion = nameof(NewDiscussion);
        public static string NewDiscussionComment = nameof(NewDiscussionComment);
        public static string AllGroupsPageOpened = nameof(AllGroupsPageOpened);
        public static string AllEventsPageOpened = nameof(AllEventsPageOpened);
        #endregion
    }

    /// <summary>
    /// Key names whose strings match four AnalyticsEvents entries exactly, because both classes
    /// apply nameof to identically named fields; for instance, both ContentTabOpened fields hold
    /// "ContentTabOpened". The two classes still keep separate fields, so renaming one does not
    /// change the other.
    /// </summary>
    public static class SecureStorageKeys
    {
        public static string ContentTabOpened = nameof(ContentTabOpened);
        public static string ChallengesTabOpened = nameof(ChallengesTabOpened);
        public static string StoriesTabOpened = nameof(StoriesTabOpened);
        public static string OrganizationsPageOpened = nameof(OrganizationsPageOpened);
    }
}
