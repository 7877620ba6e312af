/*
 * Request bodies for password reset and change and for Facebook and Apple sign-in, plus the
 * accounts the sign-in providers hand back; all are plain property bags with no logic.
 */
namespace BelbeVia.Models.Api
{
    public class ResetPasswordDto
    {
        public string EmailAddress { get; set; }
    }

    public class ConfirmationCodeDto
    {
        public string Code { get; set; }
    }

    public class ResetPasswordCodeDto
    {
        public bool IsValid { get; set; }
    }

    /// <summary>
    /// Carries the reset code with the new password, unlike ChangePasswordDto, which proves
    /// identity with the old password.
    /// </summary>
    public class NewPasswordDto
    {
        public string Code { get; set; }
        public string NewPassword { get; set; }
    }

    public class ChangePasswordDto
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// Holds the same two values as FacebookAccount under other names: FacebookId beside Id and
    /// AccessToken beside Token.
    /// </summary>
    public class FacebookLoginDto
    {
        public string AccessToken { get; set; }
        public string FacebookId { get; set; }
    }

    public class AppleLoginDto
    {
        public string AppleId { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// What Sign in with Apple gives back.
    /// </summary>
    public class AppleAccount
    {
        public string UserId { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// What the Facebook sign-in gives back.
    /// </summary>
    public class FacebookAccount
    {
        public string Id { get; set; }
        public string Token { get; set; }
    }
}
