/*
 * Declares two bindable properties on the EventPricing view, letting a page bind a pricing model
 * and a registration command, both in two-way mode.
 */
using System.Windows.Input;
using BelbeVia.Models.Ui;
using Xamarin.Forms;

namespace BelbeVia.Partials
{
    public partial class EventPricing : ContentView
    {
        /// <summary>
        /// Both properties default to null until a binding supplies a value.
        /// </summary>
        public static BindableProperty ModelProperty =
            BindableProperty.Create("Model", typeof(EventPricingModel), typeof(EventPricing), null,
                BindingMode.TwoWay, null);

        public static BindableProperty RegisterForEventCommandProperty =
            BindableProperty.Create("RegisterForEventCommand", typeof(ICommand), typeof(EventPricing), null,
                BindingMode.TwoWay, null);
    }
}
