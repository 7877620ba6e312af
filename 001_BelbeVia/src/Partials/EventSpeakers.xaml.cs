/*
 * A XAML-compiled content view that exposes a string Text and an EventSpeakersModel Model as
 * two-way bindable properties, both null by default, for its markup and host pages to bind
 * against.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventSpeakers : ContentView
    {
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(string), null, BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Model starts as null, so bindings that read it get nothing until a page sets or binds
        /// it.
        /// </summary>
        public static BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(EventSpeakersModel), typeof(EventSpeakers), null, BindingMode.TwoWay);
        public EventSpeakersModel Model
        {
            get => (EventSpeakersModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
        public EventSpeakers()
        {
            // Builds the child views declared in the XAML.
            InitializeComponent();
        }
    }
}
