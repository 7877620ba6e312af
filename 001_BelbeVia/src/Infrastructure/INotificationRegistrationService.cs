/*
 * Registers, refreshes or removes this device's push registration; only registration accepts tags
 * and reports success as a bool.
 */
using System.Threading.Tasks;

namespace BelbeVia.Infrastructure
{
    public interface INotificationRegistrationService
    {
        Task DeregisterDeviceAsync();

        Task<bool> RegisterDeviceAsync(params string[] tags);

        Task RefreshRegistrationAsync();
    }
}
