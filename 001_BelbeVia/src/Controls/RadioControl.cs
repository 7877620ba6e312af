/*
 * Shows a bindable list of SelectionItem as radio-style choices. Tapping a Frame bound to an
 * unselected item clears every listed item's IsSelected and then selects the tapped one.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelbeVia.Models.Ui;

namespace BelbeVia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioControl : ContentView
    {
        /// <summary>
        /// Default is null, and the binding is one-way from the source into the control.
        /// </summary>
        public static BindableProperty ItemsProperty = 
            BindableProperty.Create("Items", typeof(List<SelectionItem>), typeof(RadioControl), null, BindingMode.OneWay);

        public RadioControl()
        {
            InitializeComponent();
        }

        public List<SelectionItem> Items
        {
            get => (List<SelectionItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Does nothing unless the sender is a Frame whose BindingContext is an unselected
        /// SelectionItem.
        /// </summary>
        private void ItemSelected(object sender, EventArgs e)
        {
            var f = sender as Frame;
            if (f != null)
            {
                var item = f.BindingContext as SelectionItem;
                if (item != null && !item.IsSelected)
                {
                    // Clearing the whole list before setting the tapped item means no other listed
                    // item stays selected.
                    Items.ForEach(x =>
                    {
                        x.IsSelected = false;
                    });

                    item.IsSelected = true;
                }
            }
        }
    }
}
