// Stand-in for Android.App.Dialog: a window shown over the activity, dismissed by code or by the host.
using System;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public void SetContentView(View view) => Window.SetContentView(view);

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            Instrumentation.DialogShown(this);
        }

        // As on Android, the dismiss listeners run in a later main-thread message, with those subscribed then.
        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Instrumentation.DialogDismissed(this);
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
        }
    }
}
