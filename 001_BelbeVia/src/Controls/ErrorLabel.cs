using Xamarin.Forms;

namespace BelbeVia.Controls
{
    /// <summary>
    /// A label showing a field's validation error: Text follows ErrorText.
    /// </summary>
    public class ErrorLabel : Label
    {
        public static BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ErrorLabel), default(string), BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ErrorLabel)bindable).Text = (string)newValue);

        public static BindableProperty IsInvalidProperty =
            BindableProperty.Create(nameof(IsInvalid), typeof(bool), typeof(ErrorLabel), false, BindingMode.OneWay);

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool IsInvalid
        {
            get => (bool)GetValue(IsInvalidProperty);
            set => SetValue(IsInvalidProperty, value);
        }
    }
}
