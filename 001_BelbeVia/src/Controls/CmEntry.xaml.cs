/*
 * Bindable wrapper around an inner entry and an error label. EntryTextChanged and EntryUnfocused
 * match the inner entry's TextChanged and Unfocused event signatures; they copy the typed text
 * into Text and run the bound commands with a null parameter. Validity is pushed in from outside
 * through IsValid and ShowErrorText, and OnErrorStateChanged recomputes the label's visibility
 * whenever either one changes.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    /// <summary>
    /// A framed entry with an error line below it. Text is two-way, so typing reaches the bound
    /// value before TextChangedCommand runs; UnfocusedCommand runs when the entry loses focus. The
    /// error text shows only while IsValid is false and ShowErrorText is true.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmEntry : ContentView
    {
        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CmEntry), default(string), BindingMode.TwoWay);

        public static BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CmEntry), default(string), BindingMode.OneWay);

        public static BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(CmEntry), default(string), BindingMode.OneWay);

        /// <summary>
        /// IsValid and ShowErrorText both default to true, so a fresh entry counts as valid and the
        /// label's rule gives hidden; both share OnErrorStateChanged as their change callback.
        /// </summary>
        public static BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CmEntry), true, BindingMode.OneWay, propertyChanged: OnErrorStateChanged);

        public static BindableProperty ShowErrorTextProperty =
            BindableProperty.Create(nameof(ShowErrorText), typeof(bool), typeof(CmEntry), true, BindingMode.OneWay, propertyChanged: OnErrorStateChanged);

        public static BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(CmEntry), false, BindingMode.OneWay);

        public static BindableProperty BottomLineVisibleProperty =
            BindableProperty.Create(nameof(BottomLineVisible), typeof(bool), typeof(CmEntry), false, BindingMode.OneWay);

        /// <summary>
        /// The default border colour is parsed once from hex when the property is registered.
        /// </summary>
        public static BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CmEntry), Color.FromHex("#3A4653"), BindingMode.OneWay);

        /// <summary>
        /// Defaults to Keyboard.Default; pages can pass Keyboard.Email or Keyboard.Numeric to
        /// change the on-screen keys.
        /// </summary>
        public static BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(CmEntry), Keyboard.Default, BindingMode.OneWay);

        public static BindableProperty UnfocusedCommandProperty =
            BindableProperty.Create(nameof(UnfocusedCommand), typeof(ICommand), typeof(CmEntry), default(ICommand), BindingMode.OneWay);

        public static BindableProperty TextChangedCommandProperty =
            BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(CmEntry), default(ICommand), BindingMode.OneWay);

        public CmEntry()
        {
            InitializeComponent();
            // The label is hidden here because change callbacks do not run for default values, so
            // OnErrorStateChanged has not yet set its visibility when the control is created.
            errorLabel.IsVisible = false;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public bool ShowErrorText
        {
            get => (bool)GetValue(ShowErrorTextProperty);
            set => SetValue(ShowErrorTextProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public bool BottomLineVisible
        {
            get => (bool)GetValue(BottomLineVisibleProperty);
            set => SetValue(BottomLineVisibleProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public ICommand UnfocusedCommand
        {
            get => (ICommand)GetValue(UnfocusedCommandProperty);
            set => SetValue(UnfocusedCommandProperty, value);
        }

        public ICommand TextChangedCommand
        {
            get => (ICommand)GetValue(TextChangedCommandProperty);
            set => SetValue(TextChangedCommandProperty, value);
        }

        static void OnErrorStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Reads both current values instead of newValue, so one callback serves both
            // properties. Example: IsValid false with ShowErrorText true shows the label; then
            // setting ShowErrorText false hides it while the entry stays invalid. The null check
            // covers a callback that fires before InitializeComponent has assigned errorLabel.
            if (bindable is CmEntry control && control.errorLabel != null)
                control.errorLabel.IsVisible = !control.IsValid && control.ShowErrorText;
        }

        private void EntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text is set before the command runs, so a command that reads the bound value sees
            // the new text; because Text is two-way, the source is updated inside this assignment.
            Text = e.NewTextValue;
            // The command gets null as its parameter and must read what it needs from its own
            // bound state.
            TextChangedCommand?.Execute(null);
        }

        private void EntryUnfocused(object sender, FocusEventArgs e)
        {
            UnfocusedCommand?.Execute(null);
        }
    }
}
