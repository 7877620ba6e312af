/*
 * Holds opt-out flags for notifications and push notifications, plus a list of Settings entries.
 */
using System.Collections.Generic;

namespace BelbeVia.Models.Ui
{
    public class NotificationSettings
    {
        public bool OptedOutOfNotifications { get; set; }
        public bool OptedOutOfPushNotifications { get; set; }
        public List<Settings> Settings { get; set; }
    }
}
