// Stand-in for Android.Views.InputMethods.InputMethodManager: the soft keyboard, which never shows without a screen.
namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Current = new InputMethodManager();

        InputMethodManager()
        {
        }

        // False: no soft keyboard was showing for the window.
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
