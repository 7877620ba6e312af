using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BelbeVia.Events;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using Prism.Events;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Whether the app's notifications are on, from Android's NotificationManager. Below Android 13
    /// there is no permission to ask for, so AskForPermissions answers with the current state,
    /// published as NotificationPermissionsEvent for the page waiting on it.
    /// </summary>
    public class NotificationSettingsService : INotificationSettingsService
    {
        private readonly IEventAggregator _eventAggregator;

        public NotificationSettingsService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public Task<bool> NotificationsDenied()
        {
            return Task.FromResult(!NotificationsEnabled());
        }

        public void AskForPermissions()
        {
            _eventAggregator.GetEvent<NotificationPermissionsEvent>().Publish(new NotificationPermissionEventModel
            {
                PermissionGranted = NotificationsEnabled()
            });
        }

        public bool NotificationsEnabled()
        {
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            return notificationManager.AreNotificationsEnabled();
        }
    }
}
