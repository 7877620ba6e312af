// Stand-in for the Plugin.InputKit.Shared.Controls.NumericEntry that CreateNewChallengePage.xaml names: an Entry that keeps only whole numbers, or decimals when IsDecimal.
using System.Globalization;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class NumericEntry : Xamarin.Forms.Entry
    {
        public static readonly BindableProperty IsDecimalProperty =
            BindableProperty.Create(nameof(IsDecimal), typeof(bool), typeof(NumericEntry), false);

        public NumericEntry()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.NewTextValue) && !IsNumber(e.NewTextValue))
                    Text = e.OldTextValue;
            };
        }

        public bool IsDecimal
        {
            get => (bool)GetValue(IsDecimalProperty);
            set => SetValue(IsDecimalProperty, value);
        }

        bool IsNumber(string text) => IsDecimal
            ? decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _)
            : long.TryParse(text, NumberStyles.None, CultureInfo.CurrentCulture, out _);
    }
}
