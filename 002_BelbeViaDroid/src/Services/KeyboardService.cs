/*
 * Asks the input method manager to hide the soft keyboard, using the window token of
 * MainActivity's decor view, so the token belongs to the whole window rather than to one field.
 */
using Android.Content;
using Android.Views.InputMethods;
using BelbeVia.Interfaces;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Hides the soft keyboard of MainActivity's window.
    /// </summary>
    public class KeyboardService : IKeyboardService
    {
        public void HideKeyboard()
        {
            var activity = MainActivity.Instance;
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.WindowToken, HideSoftInputFlags.None);
        }
    }
}
