/*
 * Runs Sign in with Apple and returns the resulting AppleAccount.
 */
using BelbeVia.Models.Api;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IAppleSignInService
    {
        Task<AppleAccount> SignInAsync();
    }
}
