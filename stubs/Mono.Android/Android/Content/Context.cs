// Stand-in for Android.Content.Context: the app environment and its system services.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        public ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? Android.App.NotificationManager.Current
            : name == InputMethodService ? Android.Views.InputMethods.InputMethodManager.Current
            : (Java.Lang.Object)null;

        // No other app is installed here to take an intent for another app (a file to view): it goes nowhere.
        public virtual void StartActivity(Intent intent)
        {
        }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        ContentResolver()
        {
        }
    }
}
