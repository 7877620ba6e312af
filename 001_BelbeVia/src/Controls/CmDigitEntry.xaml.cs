/*
 * Wraps one text input for a single digit, tracks whether it currently holds a valid digit and
 * reports each valid entry through DigitChanged. TextChanged runs when the bindable Text value
 * changes, sets IsEntered and raises the event, while FocusInput and UnfocusInput let an owning
 * control move focus between boxes; Position is set by that owner.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmDigitEntry : ContentView
    {
        public CmDigitEntry()
        {
            InitializeComponent();
        }

        public static BindableProperty TextProperty =
            BindableProperty.Create(
                nameof(Text),
                typeof(String),
                typeof(CmDigitEntry),
                string.Empty,
                BindingMode.OneWay,
                null,
                TextChanged,
                null,
                null,
                null
            );


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Tapping the view focuses the inner input, so the whole box acts as the tap target.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            entry.Focus();
        }

        /// <summary>
        /// A settable delegate rather than an event, so the owner's += and -= combine it like one;
        /// with no subscribers the invoke is skipped.
        /// </summary>
        public EventHandler DigitChanged { get; set; }

        public bool IsEntered { get; set; } = false;

        public int Position { get; set; }

        /// <summary>
        /// Queued on the main thread, so focus moves after the current text-change handling returns
        /// rather than inside it.
        /// </summary>
        public void FocusInput()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                entry.Focus();
            });
        }

        public void UnfocusInput()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                entry.Unfocus();
            });
        }

        /// <summary>
        /// Only a single character that parses as 0–9 marks the box entered and raises
        /// DigitChanged. Empty text, longer text and non-digits clear the entered mark without raising DigitChanged.
        /// </summary>
        public static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is CmDigitEntry digitEntry))
            {
                return;
            }

            if (!(newValue is string digitEntryValue))
            {
                return;
            }

            // Reset first so a deleted or invalid value leaves the box not entered, which keeps
            // the owner's all-boxes check from passing on stale input.
            digitEntry.IsEntered = false;

            // Checked before parsing, so inputs such as "12" or "-1" are rejected.
            if (digitEntryValue.Length != 1)
            {
                return;
            }

            if (!int.TryParse(digitEntryValue, out int parsedDigit))
            {
                return;
            }

            if (parsedDigit < 0 || parsedDigit > 9)
            {
                return;
            }

            digitEntry.IsEntered = true;
            digitEntry.DigitChanged?.Invoke(digitEntry, EventArgs.Empty);
        }
    }
}
