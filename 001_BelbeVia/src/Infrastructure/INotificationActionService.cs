/*
 * Takes a received NotificationModel and routes it to an action.
 */
using BelbeVia.Models.Infrastructure;

namespace BelbeVia.Infrastructure
{
    public interface INotificationActionService
    {
        void RouteNotification(NotificationModel model);
    }
}
