/*
 * A reusable content view that exposes an OrganizationEventsModel and two commands as bindable
 * properties, so a containing page can supply its data and actions through bindings.
 */
using BelbeVia.Models.Ui;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationEvents : ContentView
    {
        public OrganizationEvents()
        {
            // Builds the view's visual tree from its compiled XAML.
            InitializeComponent();
        }

        public OrganizationEventsModel Model
        {
            get => (OrganizationEventsModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
        /// <summary>
        /// The registered name "Model" must match the CLR property so bindings resolve, and with no
        /// default given the value stays null until assigned.
        /// </summary>
        public static BindableProperty ModelProperty = BindableProperty.Create("Model", typeof(OrganizationEventsModel), typeof(OrganizationEvents));

        public ICommand OpenWebsiteCommand
        {
            get => (ICommand)GetValue(OpenWebsiteCommandProperty);
            set => SetValue(OpenWebsiteCommandProperty, value);
        }
        /// <summary>
        /// Like the other properties, this command defaults to null until a parent binds or sets
        /// it.
        /// </summary>
        public static BindableProperty OpenWebsiteCommandProperty = BindableProperty.Create("OpenWebsiteCommand", typeof(ICommand), typeof(OrganizationEvents));

        public ICommand LikeCommand
        {
            get => (ICommand)GetValue(LikeCommandProperty);
            set => SetValue(LikeCommandProperty, value);
        }
        /// <summary>
        /// Registered on OrganizationEvents as the declaring type, so it applies only to instances
        /// of this view.
        /// </summary>
        public static BindableProperty LikeCommandProperty = BindableProperty.Create("LikeCommand", typeof(ICommand), typeof(OrganizationEvents));
    }
}
