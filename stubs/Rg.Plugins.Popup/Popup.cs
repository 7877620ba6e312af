// Stand-in for Rg.Plugins.Popup.Popup (the platform entry points the Android head calls).
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        // Nothing to set up: there is no native popup layer here.
        public static void Init(object context) { }

        // Back goes to the top popup first; an unhandled back closes it. With no popup, the host's handler runs.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}
