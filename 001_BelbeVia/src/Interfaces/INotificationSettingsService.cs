/*
 * Reports notification permission, asynchronously for denial and synchronously for enablement, and
 * asks for permission.
 */
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface INotificationSettingsService
    {
        Task<bool> NotificationsDenied();
        void AskForPermissions();
        bool NotificationsEnabled();
    }
}
