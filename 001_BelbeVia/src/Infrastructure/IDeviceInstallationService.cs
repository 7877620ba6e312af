/*
 * Describes this device for push registration: a settable token, a support flag, a device id, and
 * an async build of a DeviceInstallation from any number of tags.
 */
using System.Threading.Tasks;
using BelbeVia.Models.Infrastructure;

namespace BelbeVia.Infrastructure
{
    public interface IDeviceInstallationService
    {
        string Token { get; set; }
        bool NotificationsSupported { get; }
        string GetDeviceId();
        Task<DeviceInstallation> GetDeviceInstallation(params string[] tags);
    }
}
