// Stand-in for Android.App.Activity and Android.App.Application: a screen's lifecycle callbacks and the app context.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public class Activity : Context
    {
        public Activity()
        {
            Window = new Window(this);
            var attribute = (ActivityAttribute)System.Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
            RequestedOrientation = attribute?.ScreenOrientation ?? ScreenOrientation.Unspecified;
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        // Starts as the manifest's screenOrientation ([Activity] ScreenOrientation).
        public ScreenOrientation RequestedOrientation { get; set; }

        public void SetContentView(View view) => Window.SetContentView(view);

        /// <summary>
        /// Empty here: the activity keeps running, while Android's Finish closes it and runs its
        /// OnPause, OnStop and OnDestroy.
        /// </summary>
        public void Finish()
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // With nothing to go back to, Back finishes the activity.
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Runs only OnCreate and OnStart; Android follows them with OnResume.
        /// </summary>
        internal void PerformLaunch(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
            OnStart();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Application : Context
    {
        static readonly Application context = new Application();

        public static Context Context => context;

        public override Context ApplicationContext => context;
    }
}
