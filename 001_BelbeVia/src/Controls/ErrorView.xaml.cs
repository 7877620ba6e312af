/*
 * A content view that shows an error message given through its bindable Text property; its layout
 * comes from the compiled XAML partial.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelbeVia.Resources;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorView : ContentView
    {
        public ErrorView()
        {
            InitializeComponent();
        }

        #region - Bindable Properties -

        /// <summary>
        /// Defaults to an empty string, and binds two-way, so a value set on the view is also
        /// written back to the bound source.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
                        typeof(ErrorView), string.Empty, BindingMode.TwoWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion - Bindable Properties -
    }
}
