// Stand-in for Android.App.NotificationChannel/NotificationManager: the notification channels the app creates.
using System.Collections.Generic;
using System.Linq;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Current = new NotificationManager();

        readonly List<NotificationChannel> channels = new List<NotificationChannel>();

        // The user's switch for the app's notifications in the system settings: on until turned off (a test does).
        public static bool AppNotificationsOn { get; set; } = true;

        public bool AreNotificationsEnabled() => AppNotificationsOn;

        public IList<NotificationChannel> NotificationChannels
        {
            get { lock (channels) return channels.ToList(); }
        }

        // Creating a channel whose id exists updates its name and description instead of adding another.
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                var existing = channels.FirstOrDefault(c => c.Id == channel.Id);
                if (existing == null)
                {
                    channels.Add(channel);
                    return;
                }
                existing.Name = channel.Name;
                existing.Description = channel.Description;
            }
        }
    }
}
