/*
 * Implements the Apple sign-in interface; SignInAsync returns null instead of a task, and neither
 * field is assigned within this class.
 */
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using Plugin.Connectivity;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.Services
{
    public class WebAppleSignInService : IAppleSignInService
    {
        string currentNonce;
        TaskCompletionSource<AppleAccount> tcsAccount;

        public Task<AppleAccount> SignInAsync()
        {
            return null;
        }
    }
}
