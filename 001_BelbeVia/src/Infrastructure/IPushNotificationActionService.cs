/*
 * Adds an event to notification routing, and the event carries the PushAction that was triggered.
 */
using System;
using BelbeVia.Models.Infrastructure;

namespace BelbeVia.Infrastructure
{
    public interface IPushNotificationActionService : INotificationActionService
    {
        event EventHandler<PushAction> ActionTriggered;
    }
}
