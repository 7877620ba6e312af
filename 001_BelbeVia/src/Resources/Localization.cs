/*
 * Holds the app's user-facing English text as compile-time string constants, grouped into regions
 * for buttons, page titles and extras. Callers read the fields directly by name, with no lookup by
 * culture or key, so each field always yields one fixed string. Because the members are const, the
 * C# compiler copies each value into every assembly that uses it, so a changed string only reaches
 * code that is recompiled against this class.
 */
namespace BelbeVia.Resources
{
    /// <summary>
    /// Static, so it cannot be instantiated or subclassed; it holds no state and no methods, only
    /// constants.
    /// </summary>
    public static class Localization
    {
        #region Buttons
        /// <summary>
        /// Button labels mix all-caps text, such as the log-in label, with sentence-case text, such
        /// as the social sign-in labels; the casing is stored in each string, so changing the case
        /// means editing the value.
        /// </summary>
        public const string LoginButton = "LOG IN";
        public const string CreateAccountButton = "CREATE ACCOUNT";
        public const string NextButton = "NEXT";
        /// <summary>
        /// Holds the same text as ForgotPasswordTitle further down; the two are separate constants,
        /// so editing one leaves the other unchanged.
        /// </summary>
        public const string ForgotPasswordButton = "Forgot your password?";
        public const string FacebookLoginButton = "Log in with Facebook";
        public const string AppleLoginButton = "Sign in with Apple";
        public const string FacebookSignUpButton = "Sign up with Facebook";
        public const string AppleSignUpButton = "Sign up with Apple";
        public const string Finish = "FINISH";
        #endregion

        #region Page titles
        public const string SetupAccount = "Set Up Your Account";
        public const string SetupAccountDescription = "Create an account to accept and complete challenges, share stories, and engage with the community.";

        /// <summary>
        /// These three labels only describe password rules as text; nothing in this class enforces
        /// them, so rewording a rule does not by itself change how passwords are checked.
        /// </summary>
        public const string PasswordRuleOne = "8 Characters";
        public const string PasswordRuleTwo = "1 Symbol";
        public const string PasswordRuleThree = "1 Number";

        public const string FirstName = "First Name";

        public const string LastName = "Last Name";

        public const string Email = "Email";

        public const string Password = "Password";

        public const string OldPassword = "Old Password";

        public const string NewPassword = "New Password";

        public const string Or = "OR";

        public const string ChoseUsername = "Choose a Username";

        public const string UsernamePlaceholder = "Username";

        public const string UploadProfilePhoto = "Upload a Profile Photo";

        public const string SetProfilePrivacy = "Set Your Profile Privacy";

        public const string SelectInterests = "Select Interests";

        public const string SelectInterestsDescription = "Selecting interests helps us connect you to great content and other resources - select all areas of interest to you.";

        public const string LastStep = "Last Step!";

        /// <summary>
        /// Read in file order, the strings from here through SetNewPasswordSaveButton follow a
        /// password reset: ask for a code, enter and submit it, then set a new password and log in.
        /// </summary>
        public const string ForgotPasswordTitle = "Forgot your password?";
        public const string ForgotPasswordDescription = "Don't worry, It happens to the best of us.";
        public const string SendCodeButton = "Send confirmation code";

        public const string SubmitCodePageTitle = "Enter Confirmation Code";
        public const string CodeNotReceivedText = "Didn't get a code?";
        public const string SubmitCodeButton = "Submit code";

        public const string SetNewPasswordTitle = "Set a New Password";
        public const string SetNewPasswordSaveButton = "Save and log in";

        /// <summary>
        /// These validation messages sit in the page-titles region next to field labels; they are
        /// plain text, and this class holds no check that decides when each one is shown.
        /// </summary>
        public const string RequiredField = "This field is required!";
        public const string InvalidEmail = "Enter a valid email address";
        public const string UsernameTaken = "Uh oh! That username is already taken.";
        #endregion

        #region Extras
        /// <summary>
        /// The Extras region runs to the end of the class, so it also contains the events, groups
        /// and notifications strings, which are set apart only by plain comments.
        /// </summary>
        public const string ProfilePhotoUploadButton = "Upload Photo";
        public const string SkipButton = "I'll do this later";
        public const string SetProfilePrivacyDescription = "Setting your profile privacy helps us ensure that you engage with the community at the level that you decide.";
        public const string LastStepDescription = "Allow notifications to help us keep you up to date with challenges, content, and stories.";
        public const string AllowNotificationsButton = "Allow Notifications";
        public const string Discover = "Discover";
        public const string RecentContent = "Recent Content";

        /// <summary>
        /// The content button says "View" and the stories button says "See"; each string is shown
        /// exactly as written.
        /// </summary>
        public const string ViewAllContentButtonText = "View All Content";
        public const string ViewAllStoriesButtonText = "See All Stories";

        /// <summary>
        /// Differs from BrowseByInterest near the end only in the case of "By", so choosing one
        /// constant over the other changes the visible capitalisation.
        /// </summary>
        public const string ContentTabInterestsTitle = "Browse by Interest";

        /// <summary>
        /// Same text as ViewAll in the events part; editing one does not update the other.
        /// </summary>
        public const string ViewAllButton = "View All";

        public const string Content = "Content";

        public const string Today = "Today";

        public const string AddCommentPlaceholder = "Say something...";

        public const string Comments = "Comments";

        public const string Likes = "Likes";

        public const string NewestChallenge = "Newest Challenge";

        public const string NewestContent = "Newest Content";

        public const string HomeTabTitle = "WHAT'S NEW";

        public const string RecentStories = "Recent Stories";

        public const string RelatedStories = "Related Stories";

        public const string RelatedContent = "Related Content";

        public const string BeginChallenge = "Begin Challenge";

        public const string Participants = "Participants";

        /// <summary>
        /// Completed and CompletedChallenge hold the same text but are distinct fields, so either
        /// can be reworded without touching the other.
        /// </summary>
        public const string Completed = "Completed";

        public const string Overview = "Overview";

        public const string TakeChallenge = "Take the challenge";

        public const string Accepted = "Accepted";

        public const string Complete = "Complete";

        public const string CompletedChallenge = "Completed";

        public const string SkipOnboardingText = "Skip Walkthrough";

        public const string AccountInformationTitle = "Account information";

        public const string ProfilePhoto = "Profile photo";

        public const string UploadButtonText = "Upload";

        public const string Cancel = "Cancel";

        public const string SaveButtonText = "SAVE";

        public const string NewStoryTitle = "New story";

        public const string SubmitButtonText = "Submit";

        public const string VisibleToEveryone = "Visible to everyone";

        public const string NewStoryTitlePlaceholder = "Untitled";

        public const string NewStoryDescriptionPlaceholder = "Start writing...";

        public const string AddTagsToStoryPopupTitle = "Tag your story";
        public const string AddChallengeToNewStoryPopupTitle = "Add to a Challenge";
        public const string FreshChallenges = "Fresh";
        public const string MyChallenges = "My Challenges";
        public const string SearchContentPlaceholder = "Search content";
        public const string Search = "Search";

        public const string CouldNotLoadData = "Could not load the data!";

        public const string TryAgainLater = "Please try again later";

        public const string TryAgain = "Try again";

        public const string NotLoggedInMessage = "You need to log in to be able to see this page";

        public const string LogIn = "Log in";

        public const string GoBack = "Go Back";

        public const string LoadingText = "Loading...";

        /// <summary>
        /// All-caps like other action labels such as SaveButtonText; UncompleteChallengeText
        /// further down holds the matching confirmation question.
        /// </summary>
        public const string MarkAsIncompleteButtonText = "MARK AS INCOMPLETE";

        public const string AllChallenges = "All challenges";

        public const string CreateChallenge = "Create Challenge";

        public const string PersonalChallenge = "Personal Challenge";

        public const string AddStory = "Add Story";

        public const string SearchChallengesPlaceholder = "Search challenges";

        public const string Challenges = "Challenges";

        public const string Congratulations = "Congratulations!";

        public const string ShareYourStoryText = "It's time to share your story with the world";

        public const string ShareYourStoryButtonText = "Share your story";

        /// <summary>
        /// Same words as ShareYourStoryButtonText but stored in capitals, so the two constants
        /// display differently.
        /// </summary>
        public const string ShareStoryButtonText = "SHARE YOUR STORY";

        public const string TakeAnotherChallengeButtonText = "Take another challenge";

        public const string DownloadFileButtonText = "DOWNLOAD FILE";

        public const string NewChallengeTitle = "New personal challenge";

        public const string OnlyVisibleToYou = "Only visible to you";

        /// <summary>
        /// The \n escape puts a line break inside the string, so this label and
        /// HomePageChallengesAccepted print on two lines wherever the text control honours line
        /// breaks.
        /// </summary>
        public const string HomePageChallengesCompleted = "CHALLENGES\nCOMPLETED";

        public const string HomePageChallengesAccepted = "CHALLENGES\nACCEPTED";

        public const string GuestLoginText = "Let me explore, first";

        public const string ManageInterestsTitle = "MANAGE INTERESTS";

        public const string NotificationsPopupTitle = "NOTIFICATIONS";

        public const string DeleteStoryButtonText = "DELETE STORY";

        public const string SortBy = "SORT BY";

        public const string Notifications = "Notifications";

        public const string LogOut = "Log Out";

        public const string Stories = "Stories";

        /// <summary>
        /// Asks about the action labelled by MarkAsIncompleteButtonText; Confirm below is separate
        /// text with nothing in code tying it to this question.
        /// </summary>
        public const string UncompleteChallengeText = "Are you sure you want to mark this challenge as incomplete?";

        public const string Confirm = "Confirm";

        // Member events page
        public const string Events = "Events";

        public const string Past = "Past";

        public const string Upcoming = "Upcoming";

        public const string Featured = "Featured";

        public const string ViewAll = "View All";

        public const string Registered = "Registered";

        /// <summary>
        /// Register is stored in capitals and Registered is not, so the two states read in
        /// different case.
        /// </summary>
        public const string Register = "REGISTER";

        public const string InPerson = "In Person";

        public const string VirtualEvent = "Virtual Event";

        public const string Virtual = "Virtual";

        public const string Schedule = "Schedule";

        public const string Speakers = "Speakers";

        public const string Exhibitors = "Exhibitors";

        public const string Sessions = "Sessions";

        public const string Pricing = "Pricing";

        public const string FAQ = "FAQ";

        public const string Sponsors = "Sponsors";

        public const string Organizations = "Organizations";

        public const string Filters = "Filters";

        public const string MembershipTier = "Membership Tier";

        public const string Gallery = "Gallery";

        public const string Contact = "Contact";

        public const string Photos = "Photos";

        public const string ApplyFilters = "APPLY FILTERS";

        public const string VisitWebsite = "VISIT WEBSITE";

        /// <summary>
        /// The asterisk is part of each value, so the required-field mark appears only where these
        /// variants are used in place of FirstName, LastName or Email.
        /// </summary>
        public const string FirstNameAsterisk = "First Name*";

        public const string LastNameAsterisk = "Last Name*";

        public const string EmailAsterisk = "Email*";

        public const string CommentAsterisk = "Comment*";

        public const string Send = "SEND";

        // Member groups
        public const string Groups = "Groups";
        public const string MyGroups = "My Groups";
        public const string AllGroups = "All Groups";
        public const string MyGroupsEmptyTitle = "Be part of a group";
        public const string SeeAllGroups = "See all groups";
        public const string RecommendedGroups = "Recommended";
        public const string RecentlyAddedGroups = "Recently Added";
        public const string BrowseByInterest = "Browse By Interest";

        // Member - In App Notifications
        public const string DisableNotifications = "Disable notifications";
        /// <summary>
        /// Disable and enable labels are separate strings, and the class has no logic, so the
        /// caller chooses which one to show.
        /// </summary>
        public const string EnableNotifications = "Enable notifications";
        public const string DeleteDiscussionButtonText = "DELETE DISCUSSION";
        public const string SetupAccountDescriptionMM = "";
        public const string ErrorString = "Error";
        #endregion
    }
}
