// Stand-in for Android.Content.Context: the app environment and its system services.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? Android.App.NotificationManager.Current : null;
    }
}
