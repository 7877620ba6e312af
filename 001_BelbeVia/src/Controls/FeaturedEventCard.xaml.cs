/*
 * Provides a reusable card view for one featured event, whose display values and registration
 * command are set from outside through bindable properties. Each public property only reads and
 * writes its matching BindableProperty with GetValue and SetValue, so values set by a data binding
 * and values set in code are the same stored value. The constructor loads the compiled XAML
 * layout.
 */
using BelbeVia.Models.Ui;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeaturedEventCard : ContentView
    {
        /// <summary>
        /// Every property below is registered with BindingMode.OneWay, so by default values flow
        /// from the binding source into the card and changes made on the card are not pushed back
        /// to the source.
        /// </summary>
        public static BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        /// <summary>
        /// Setting a different list instance raises a change for this property, but adding or
        /// removing items in the same list does not, because SetValue only sees the reference it is
        /// given.
        /// </summary>
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty RegistrationCountProperty =
            BindableProperty.Create(nameof(RegistrationCount), typeof(int), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty LocationProperty =
            BindableProperty.Create(nameof(Location), typeof(string), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(string), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty IsPhysicalProperty =
            BindableProperty.Create(nameof(IsPhysical), typeof(bool), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty IsVirtualProperty =
            BindableProperty.Create(nameof(IsVirtual), typeof(bool), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        /// <summary>
        /// The card exposes this command together with EventId and CanRegister, so the page that
        /// owns the card supplies what registering does.
        /// </summary>
        public static BindableProperty RegisterForEventCommandProperty =
            BindableProperty.Create(nameof(RegisterForEventCommand), typeof(ICommand), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty EventIdProperty =
            BindableProperty.Create(nameof(EventId), typeof(int), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public static BindableProperty CanRegisterProperty =
            BindableProperty.Create(nameof(CanRegister), typeof(bool), typeof(FeaturedEventCard), null,
                BindingMode.OneWay);

        public FeaturedEventCard()
        {
            // This must run before any element defined in the XAML is used, because it builds the
            // card's visual tree.
            InitializeComponent();
        }

        public bool CanRegister
        {
            // The getter casts the stored object back to bool, and the same pattern holds for
            // every getter below, so the stored value has to match the type given when the
            // property was registered.
            get => (bool)GetValue(CanRegisterProperty);
            set => SetValue(CanRegisterProperty, value);
        }

        public int EventId
        {
            get => (int)GetValue(EventIdProperty);
            set => SetValue(EventIdProperty, value);
        }

        public ICommand RegisterForEventCommand
        {
            get => (ICommand)GetValue(RegisterForEventCommandProperty);
            set => SetValue(RegisterForEventCommandProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
        public List<Interest> Tags
        {
            // The getter returns the stored reference, so changes made to the returned list are
            // changes to the list the card holds.
            get => (List<Interest>)GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }
        public int RegistrationCount
        {
            get => (int)GetValue(RegistrationCountProperty);
            set => SetValue(RegistrationCountProperty, value);
        }
        public string Location
        {
            get => (string)GetValue(LocationProperty);
            set => SetValue(LocationProperty, value);
        }
        public string DisplayDate
        {
            get => (string)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }
        public bool IsPhysical
        {
            get => (bool)GetValue(IsPhysicalProperty);
            set => SetValue(IsPhysicalProperty, value);
        }
        public bool IsVirtual
        {
            get => (bool)GetValue(IsVirtualProperty);
            set => SetValue(IsVirtualProperty, value);
        }
    }
}
