/*
 * Shows event pricing in two tabs, in-person and virtual. The two tap handlers switch which scroll
 * view is visible and restyle both tab headers, so exactly one tab looks active after any tap.
 * Model and RegisterForEventCommand are bindable properties, so a host page can supply the pricing
 * data and the register action through bindings.
 */
using System;
using System.Windows.Input;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPricing : ContentView
    {
        /// <summary>
        /// Reads and writes go through the bindable property store, so bindings and change
        /// notification work; the value is null until something sets it.
        /// </summary>
        public EventPricingModel Model
        {
            get { return (EventPricingModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// The view only exposes this command for its markup to bind; this code never executes it.
        /// </summary>
        public ICommand RegisterForEventCommand
        {
            get { return (ICommand)GetValue(RegisterForEventCommandProperty); }
            set { SetValue(RegisterForEventCommandProperty, value); }
        }

        public EventPricing()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Elements are looked up by name on every tap, so the XAML must declare all six names with
        /// matching types, or "as" yields null and the assignment throws.
        /// </summary>
        private void tab_InPerson_Tapped(object sender, EventArgs e)
        {
            var scv_InPerson = this.FindByName("scv_InPerson") as ScrollView;
            var scv_Virtual = this.FindByName("scv_Virtual") as ScrollView;

            scv_InPerson.IsVisible = true;
            scv_Virtual.IsVisible = false;

            var ico_InPerson = this.FindByName("ico_InPerson") as Label;
            var lbl_InPerson = this.FindByName("lbl_InPerson") as Label;
            var bv_InPerson = this.FindByName("bv_InPerson") as BoxView;

            // Indexing App.Current.Resources throws if the key is missing, so whiteColor,
            // neutral5Color and blackColor must be defined at app level.
            ico_InPerson.TextColor = (Color)App.Current.Resources["whiteColor"];
            lbl_InPerson.TextColor = (Color)App.Current.Resources["whiteColor"];
            bv_InPerson.Color = Color.FromHex("#4188dc");


            var ico_Virtual = this.FindByName("ico_Virtual") as Label;
            var lbl_Virtual = this.FindByName("lbl_Virtual") as Label;
            var bv_Virtual = this.FindByName("bv_Virtual") as BoxView;
            ico_Virtual.TextColor = (Color)App.Current.Resources["neutral5Color"];
            lbl_Virtual.TextColor = (Color)App.Current.Resources["neutral5Color"];
            bv_Virtual.Color = (Color)App.Current.Resources["blackColor"];
        }

        /// <summary>
        /// Mirrors tab_InPerson_Tapped with the roles swapped; change both together so the active
        /// and inactive styles stay consistent.
        /// </summary>
        private void tab_Virtual_Tapped(object sender, EventArgs e)
        {
            var scv_Virtual = this.FindByName("scv_Virtual") as ScrollView;
            var scv_InPerson = this.FindByName("scv_InPerson") as ScrollView;

            scv_Virtual.IsVisible = true;
            scv_InPerson.IsVisible = false;

            var ico_Virtual = this.FindByName("ico_Virtual") as Label;
            var lbl_Virtual = this.FindByName("lbl_Virtual") as Label;
            var bv_Virtual = this.FindByName("bv_Virtual") as BoxView;

            ico_Virtual.TextColor = (Color)App.Current.Resources["whiteColor"];
            lbl_Virtual.TextColor = (Color)App.Current.Resources["whiteColor"];
            bv_Virtual.Color = Color.FromHex("#4188dc");


            var ico_InPerson = this.FindByName("ico_InPerson") as Label;
            var lbl_InPerson = this.FindByName("lbl_InPerson") as Label;
            var bv_InPerson = this.FindByName("bv_InPerson") as BoxView;
            ico_InPerson.TextColor = (Color)App.Current.Resources["neutral5Color"];
            lbl_InPerson.TextColor = (Color)App.Current.Resources["neutral5Color"];
            bv_InPerson.Color = (Color)App.Current.Resources["blackColor"];
        }
    }
}
