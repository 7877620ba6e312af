/*
 * Stores a filter's caption and selected state as one-way bindable properties; the compiled XAML
 * layout restyles the item from IsSelected.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    /// <summary>
    /// One filter of a RadioFilters bar; the selected one is shown bold and bright.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioFilterItem : ContentView
    {
        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioFilterItem), default(string), BindingMode.OneWay);

        /// <summary>
        /// Defaults to false. Setting it on one item does not clear the others, so whatever hosts
        /// the items must keep just one selected.
        /// </summary>
        public static BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(RadioFilterItem), false, BindingMode.OneWay);

        public RadioFilterItem()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
