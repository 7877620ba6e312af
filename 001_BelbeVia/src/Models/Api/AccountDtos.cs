using System.Collections.Generic;
using BelbeVia.Enums;

namespace BelbeVia.Models.Api
{
    /// <summary>
    /// The signed-in user's token, as kept in secure storage under "cm_token".
    /// </summary>
    public class AuthTokenDto
    {
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// A sign-in result. It is stored under "cm_token" too and read back as AuthTokenDto, so it
    /// shares that type's JSON.
    /// </summary>
    public class LoginResultDto : AuthTokenDto
    {
        public string ErrorMessage { get; set; }
        public int ExpiresIn { get; set; }
        public LoginResult Result { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Answer to creating an account: the new user is signed in at once.
    /// </summary>
    public class CreatedUserResultDto : LoginResultDto
    {
    }

    public class UserProfileDto
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Alias { get; set; }
        public string Image { get; set; }
        public List<int> TagIds { get; set; }
        public string Email { get; set; }
    }

    public class UserProfileStatsDto
    {
        public int ChallengesAccepted { get; set; }
        public int ChallengesCompleted { get; set; }
        public int StoriesShared { get; set; }
    }

    public class NotificationSettingsDto
    {
        public bool OptedOutOfNotifications { get; set; }
        public bool OptedOutOfPushNotifications { get; set; }
        public List<SettingsDto> Settings { get; set; }
    }

    public class SettingsDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool PushEnabled { get; set; }
        public bool EmailEnabled { get; set; }
    }

    public class CheckUsernameResponseDto
    {
        public bool IsAvailable { get; set; }
    }

    public class CreateUserDto
    {
        public string Email { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool AgreeToTerms { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// The photo as base64 text.
        /// </summary>
        public string ProfileImage { get; set; }
        public List<TagSetDto> TagSets { get; set; }
    }

    public class AccountInfoDto
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ProfileImage { get; set; }
    }
}
