/*
 * Account operations on the current user, each returning a RequestResult. They read the profile,
 * stats and notification settings, check whether a username is free, and create, update or delete
 * the account. Write calls return object results, while GetCmWebToken returns a string.
 */
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IAccountService
    {
        Task<RequestResult<UserProfile>> GetUserProfile();
        Task<RequestResult<UserProfileStats>> GetUserProfileStats();
        Task<RequestResult<CheckUsernameResponseDto>> CheckUsernameAvailability(string username);
        Task<RequestResult<object>> CreateAccount(CreateUserDto dto);
        Task<RequestResult<object>> UpdateAccountInfo(AccountInfoDto accountInfoDto);
        Task<RequestResult<object>> UpdateNotificationSettings(NotificationSettingsDto dto);
        Task<RequestResult<NotificationSettings>> GetNotificationSettings();
        Task<RequestResult<string>> GetCmWebToken();
        Task<RequestResult<object>> DeleteAccount();
    }
}
