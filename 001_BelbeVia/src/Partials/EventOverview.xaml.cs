/*
 * A Xamarin.Forms view that exposes a command and an `EventOverviewModel` as bindable properties.
 * Whenever `Model` changes, the `changed` callback clears every `HtmlLabel` from
 * `overviewContainer`. It then adds one new label that renders the model's `Overview` text as
 * HTML.
 */
using System.Linq;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Models.Ui;
using LabelHtml.Forms.Plugin.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventOverview
    {
        public EventOverview()
        {
            InitializeComponent();
        }
    
        /// <summary>
        /// Backed by `OpenOrganizationDetailsCommandProperty`, so a binding can supply the command.
        /// The property's default binding mode is two-way.
        /// </summary>
        public ICommand OpenOrganizationDetailsCommand
        {
            get => (ICommand)this.GetValue(OpenOrganizationDetailsCommandProperty);
            set { this.SetValue(OpenOrganizationDetailsCommandProperty, value); }
        }
        public static BindableProperty OpenOrganizationDetailsCommandProperty =
             BindableProperty.Create("OpenOrganizationDetailsCommand",
                                     typeof(ICommand),
                                     typeof(EventOverview),
                                     null,
                                     BindingMode.TwoWay);


        public EventOverviewModel Model
        {
            get => (EventOverviewModel)GetValue(ModelProperty);
            set { SetValue(ModelProperty, value); }
        }
        
        /// <summary>
        /// Setting `Model`, whether directly or through a binding, runs `changed` with the old and
        /// new values.
        /// </summary>
        public static BindableProperty ModelProperty =
     BindableProperty.Create("Model",
                             typeof(EventOverviewModel),
                             typeof(EventOverview),
                             null,
                             BindingMode.TwoWay,
                             propertyChanged: changed);
        public static void changed(BindableObject bindable, object oldValue,
                               object newValue)
        {
            // The `as` cast yields null for any other bindable type, and the callback then does
            // nothing.
            var control = bindable as EventOverview;
            if (control != null)
            {
                // `ToList` copies the labels first, because removing items from `Children` while
                // enumerating it directly would break the enumeration. Only `HtmlLabel` children
                // are removed; other children stay.
                foreach (var oldLabel in control.overviewContainer.Children.OfType<HtmlLabel>().ToList())
                    control.overviewContainer.Children.Remove(oldLabel);
                // If the new value is null or not an `EventOverviewModel`, the container is left
                // with no overview label.
                if (newValue is EventOverviewModel model)
                {
                    // The label goes into the "overviewContainer" placeholder so the overview sits above the
                    // Sponsors heading. Both resource keys must exist in the application resources
                    // or the lookup throws.
                    control.overviewContainer.Children.Add(new HtmlLabel() { Text = model.Overview, Style = (Style)Application.Current.Resources["AssistiveTextLabelStyle"], LinkColor = (Color)Application.Current.Resources["accentColor12"], Margin = new Thickness(16, 8,16, 0) });
                }
            }
        }
    }
}
