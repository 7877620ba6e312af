/*
 * Prism event whose payload is a NotificationPermissionEventModel, passed through the event
 * aggregator.
 */
using BelbeVia.Models.Infrastructure;
using Prism.Events;

namespace BelbeVia.Events
{
    public class NotificationPermissionsEvent : PubSubEvent<NotificationPermissionEventModel>
    {

    }
}
