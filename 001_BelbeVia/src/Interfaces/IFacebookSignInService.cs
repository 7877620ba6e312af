/*
 * Signs in with Facebook and returns a FacebookAccount; SignOut is synchronous.
 */
using BelbeVia.Models.Api;
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IFacebookSignInService
    {
        Task<FacebookAccount> SignInAsync();
        void SignOut();
    }
}
