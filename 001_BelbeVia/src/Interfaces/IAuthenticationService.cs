/*
 * Credential operations, each returning RequestResult<object>: email, Facebook and Apple logins, a
 * reset flow (request, code check, new password), and changing a known password.
 */
using BelbeVia.Enums;
using BelbeVia.Models.Infrastructure;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IAuthenticationService
    {
        Task<RequestResult<object>> LoginWithEmailPassword(string email, string password);
        Task<RequestResult<object>> ResetPassword(string email);
        Task<RequestResult<object>> SendResetPasswordCode(string code);
        /// <summary>
        /// Takes the reset code again with the new password, so callers must keep the code from the
        /// earlier step until this call.
        /// </summary>
        Task<RequestResult<object>> SaveNewPassword(string password, string code);
        Task<RequestResult<object>> LoginWithFacebook(string facebookId, string accessToken);
        Task<RequestResult<object>> LoginWithApple(string appleId, string email, string name, string token);
        Task<RequestResult<object>> ChangePassword(string oldPassword, string newPassword);
    }
}
