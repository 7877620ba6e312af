using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Common;
using BelbeVia.Infrastructure;
using BelbeVia.Models.Infrastructure;
using static Android.Provider.Settings;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// This device's push installation: the Firebase token MainActivity receives, the Android id,
    /// and the "fcm" platform. Without Google Play services or before the token has arrived there
    /// is no installation (null).
    /// </summary>
    public class DeviceInstallationService : IDeviceInstallationService
    {
        public string Token { get; set; }

        public bool NotificationsSupported =>
            GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Android.App.Application.Context) == ConnectionResult.Success;

        public string GetDeviceId()
        {
            return Secure.GetString(Android.App.Application.Context.ContentResolver, Secure.AndroidId);
        }

        public Task<DeviceInstallation> GetDeviceInstallation(params string[] tags)
        {
            if (!NotificationsSupported || string.IsNullOrWhiteSpace(Token))
                return Task.FromResult<DeviceInstallation>(null);

            return Task.FromResult(new DeviceInstallation
            {
                InstallationId = GetDeviceId(),
                Platform = "fcm",
                PushChannel = Token,
                Tags = tags.ToList()
            });
        }
    }
}
