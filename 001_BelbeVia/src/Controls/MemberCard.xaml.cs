/*
 * A reusable card view that holds several string values as bindable properties, so its XAML layout
 * and outside bindings share one value store. Each wrapper property only reads and writes through
 * GetValue and SetValue, so values set in code, in markup or by a binding all land in the same
 * place.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberCard : ContentView
    {
        public string TitleAtOrganization
        {
            get => (string)GetValue(TitleAtOrganizationProperty);
            set => SetValue(TitleAtOrganizationProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public string MembershipName
        {
            get => (string)GetValue(MembershipNameProperty);
            set => SetValue(MembershipNameProperty, value);
        }

        public string DisplayImage
        {
            get => (string)GetValue(DisplayImageProperty);
            set => SetValue(DisplayImageProperty, value);
        }

        /// <summary>
        /// Each property defaults to an empty string rather than null. Each binds two-way by
        /// default, so edits made on the card flow back to the bound source.
        /// </summary>
        public static BindableProperty DisplayImageProperty = BindableProperty.Create(nameof(DisplayImage), typeof(string), typeof(MemberCard), "", BindingMode.TwoWay);
        public static BindableProperty MembershipNameProperty = BindableProperty.Create(nameof(MembershipName), typeof(string), typeof(MemberCard), "", BindingMode.TwoWay);
        public static BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(MemberCard), "", BindingMode.TwoWay);
        public static BindableProperty TitleAtOrganizationProperty = BindableProperty.Create(nameof(TitleAtOrganization), typeof(string), typeof(MemberCard), "", BindingMode.TwoWay);

        public MemberCard()
        {
            // Loads the compiled XAML layout for the card.
            InitializeComponent ();
        }
    }
}
