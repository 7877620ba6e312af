// Stand-in for Android.App.AlertDialog: a dialog with a title, a message and buttons that dismiss it when clicked.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.App
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();

        public AlertDialog(Context context) : base(context)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetButton(int whichButton, string text, EventHandler handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, EventArgs.Empty);
                Dismiss();
            };
            buttons[whichButton] = button;
        }

        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var button) ? button : null;
    }
}
