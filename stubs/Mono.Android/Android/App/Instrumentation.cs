// Stand-in for Android.App.Instrumentation: the system's launch, new intent, activity result and Back, run on the main thread, and the dialogs showing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class Instrumentation
    {
        static readonly List<Dialog> dialogs = new List<Dialog>();

        // Dialogs currently showing, oldest first.
        public static IReadOnlyList<Dialog> ShowingDialogs
        {
            get { lock (dialogs) return dialogs.ToList(); }
        }

        // Launches an activity as Android does: creates it, gives it the intent, then OnCreate(null), OnStart, OnResume.
        public static T StartActivity<T>(Intent intent) where T : Activity, new()
        {
            T activity = null;
            RunOnMainSync(() =>
            {
                activity = new T();
                activity.PerformLaunch(intent ?? new Intent());
            });
            return activity;
        }

        // Delivers an intent to a running activity (a notification tapped while the app runs).
        public static void NewIntent(Activity activity, Intent intent) => RunOnMainSync(() => activity.PerformNewIntent(intent));

        // Posts the result of an activity started for a result back to the activity that asked.
        public static void DeliverActivityResult(Activity activity, int requestCode, Result resultCode, Intent data) =>
            new Handler(Looper.MainLooper).Post(() => activity.PerformActivityResult(requestCode, resultCode, data));

        // The hardware Back button.
        public static void PressBack(Activity activity) => RunOnMainSync(activity.OnBackPressed);

        // Runs an action on the main thread and waits for it; its exception is rethrown here.
        public static void RunOnMainSync(Action action)
        {
            var looper = Looper.MainLooper;
            if (looper.IsCurrentThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                looper.Enqueue(() =>
                {
                    try { action(); }
                    catch (System.Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        // Waits until the main thread has no message queued or running; throws what main-thread messages threw meanwhile.
        public static void WaitForIdleSync()
        {
            var thrown = Looper.MainLooper.WaitForIdle();
            if (thrown.Count > 0)
                throw new AggregateException("Uncaught exceptions on the main thread", thrown);
        }

        internal static void DialogShown(Dialog dialog)
        {
            lock (dialogs) dialogs.Add(dialog);
        }

        internal static void DialogDismissed(Dialog dialog)
        {
            lock (dialogs) dialogs.Remove(dialog);
        }
    }
}
