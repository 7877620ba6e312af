using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BelbeVia.Helpers;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BelbeVia.Infrastructure
{
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        private const string CachedDeviceTokenKey = "device_token";
        private ITaldeRexHttpClient _client;
        private IDeviceInstallationService _deviceInstallationService;

        public NotificationRegistrationService(ITaldeRexHttpClient client, IDeviceInstallationService deviceInstallationService)
        {
            _client = client;
            _deviceInstallationService = deviceInstallationService;
        }

        /// <summary>
        /// Does nothing when no token has been cached. Otherwise it asks the API to unregister that
        /// handle, and the response is ignored.
        /// </summary>
        public async Task DeregisterDeviceAsync()
        {
            var id = await SecureStorage.GetAsync(CachedDeviceTokenKey);
            if (id == null)
                return;

            var accountData = JsonConvert.SerializeObject(new
            {
                pns_handle = id,
            });
            var content = new StringContent(accountData, Encoding.UTF8, "application/json");
            var request = await _client.Post<string>("v1/accounts", "/unregisterdevice", content); //request
        }

        /// <summary>
        /// The tags are passed through to the device installation. The result is false when there
        /// is no installation, when the request fails, or when an exception is thrown.
        /// </summary>
        public async Task<bool> RegisterDeviceAsync(params string[] tags)
        {
            try
            {
                var device = await _deviceInstallationService.GetDeviceInstallation(tags);
                if (device == null)
                    return false;
              
                var json = JsonConvert.SerializeObject(device);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var request = await _client.Post<string>("v1/accounts", "/registerdevice", content); //request
                return request.IsSuccessful;
            }
            catch (Exception ex)
            {
                ex.Log();
                return false;
            }
        }

        // Note: This is useful commonly to register the device with different tags under certain conditions.
        // IE. If the user has not opted in/out of push notifications yet, or if the user logs in/out.

        public async Task RefreshRegistrationAsync()
        {
            // ConfigureAwait(false) means the rest of this method may run off the UI thread.
            var cachedId = await SecureStorage.GetAsync(CachedDeviceTokenKey).ConfigureAwait(false);
            // Registration is only redone when a cached token exists and the platform token has
            // changed since.
            if (string.IsNullOrWhiteSpace(cachedId) || // If there is no cached id (ie. App Start), we're done!
                string.IsNullOrWhiteSpace(_deviceInstallationService.Token) || // If we don't have a device token yet
                cachedId == _deviceInstallationService.Token) // If the token hasn't been updated from Apple/Google yet
                return;

            // Once MS has been registered, we can automatically refresh the registration.
            await RegisterDeviceAsync();
        }
    }
}
