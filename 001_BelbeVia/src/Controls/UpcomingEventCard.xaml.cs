/*
 * A card view for one upcoming event, whose layout and bindings come from the paired XAML loaded
 * by InitializeComponent. Each public property is a thin wrapper over a static BindableProperty,
 * so a parent page or list template can bind event data and a registration command into the card.
 * Values arrive by binding or direct assignment and are read back through GetValue. The
 * code-behind computes nothing and handles no events.
 */
using System.Collections.Generic;
using BelbeVia.Common;
using BelbeVia.Enums;
using BelbeVia.Models.Ui;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpcomingEventCard : ContentView
    {
        /// <summary>
        /// Each field backs the wrapper property of the same name. With no default value given,
        /// value-type properties read 0 or false and reference-type properties read null until
        /// something sets them.
        /// </summary>
        public static BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(UpcomingEventCard));
        public static BindableProperty ViewsProperty =
            BindableProperty.Create(nameof(Views), typeof(int), typeof(UpcomingEventCard));
        public static BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(UpcomingEventCard));
        /// <summary>
        /// SetValue only notifies bindings when a different object is assigned. Adding to or
        /// removing from the existing list leaves the reference unchanged, so the view is not told;
        /// assign a new list to refresh it.
        /// </summary>
        public static BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(List<Interest>), typeof(UpcomingEventCard));
        public static BindableProperty RegistrationCountProperty =
            BindableProperty.Create(nameof(RegistrationCount), typeof(int), typeof(UpcomingEventCard));
        public static BindableProperty LocationProperty =
            BindableProperty.Create(nameof(Location), typeof(string), typeof(UpcomingEventCard));
        public static BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(string), typeof(UpcomingEventCard));
        public static BindableProperty IsPhysicalProperty =
            BindableProperty.Create(nameof(IsPhysical), typeof(bool), typeof(UpcomingEventCard));
        public static BindableProperty IsVirtualProperty =
            BindableProperty.Create(nameof(IsVirtual), typeof(bool), typeof(UpcomingEventCard));
        /// <summary>
        /// The card only stores this ICommand for the XAML to bind to. Nothing in this class
        /// executes it or checks CanExecute.
        /// </summary>
        public static BindableProperty RegisterForEventCommandProperty =
            BindableProperty.Create(nameof(RegisterForEventCommand), typeof(System.Windows.Input.ICommand), typeof(UpcomingEventCard));
        public static BindableProperty EventIdProperty =
            BindableProperty.Create(nameof(EventId), typeof(int), typeof(UpcomingEventCard));
        public static BindableProperty EventsTypeProperty =
            BindableProperty.Create(nameof(EventsType), typeof(EventsType), typeof(UpcomingEventCard));
        public static BindableProperty CanRegisterProperty =
            BindableProperty.Create(nameof(CanRegister), typeof(bool), typeof(FeaturedEventCard));

        public UpcomingEventCard()
        {
            // This builds the visual tree from the XAML and attaches its bindings. It must run
            // before any named XAML element is touched from this class.
            InitializeComponent();
        }

        public bool CanRegister
        {
            get => (bool)GetValue(CanRegisterProperty);
            set => SetValue(CanRegisterProperty, value);
        }

        /// <summary>
        /// An unset EventsType reads as the enum's zero value, because no default is registered for
        /// it.
        /// </summary>
        public EventsType EventsType
        {
            get => (EventsType)GetValue(EventsTypeProperty);
            set => SetValue(EventsTypeProperty, value);
        }

        public int EventId
        {
            get => (int)GetValue(EventIdProperty);
            set => SetValue(EventIdProperty, value);
        }

        public System.Windows.Input.ICommand RegisterForEventCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(RegisterForEventCommandProperty);
            set => SetValue(RegisterForEventCommandProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public int Views
        {
            get => (int)GetValue(ViewsProperty);
            set => SetValue(ViewsProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public List<Interest> Tags
        {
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

        /// <summary>
        /// IsPhysical and IsVirtual are separate flags. Both can be true or both false at once, and
        /// nothing here keeps them exclusive.
        /// </summary>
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
