/*
 * Toggles the selection of interests held in the bound Items list; a tap on a Frame whose binding
 * context is an Interest flips that item's IsSelected.
 */
using System;
using System.Collections.Generic;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InterestsCheckboxControl : ContentView
    {
        /// <summary>
        /// Two-way by default, with a null default, so the list must come from a binding or the
        /// setter.
        /// </summary>
        public static BindableProperty ItemsProperty = BindableProperty.Create
                                        (nameof(Items),
                                         typeof(List<Interest>),
                                         typeof(InterestsCheckboxControl),
                                         defaultValue: null,
                                         defaultBindingMode: BindingMode.TwoWay);

        public List<Interest> Items
        {
            get => (List<Interest>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }
        public InterestsCheckboxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Senders that aren't Frames, or Frames not bound to an Interest, are ignored. The item
        /// changes in place and Items is never reassigned.
        /// </summary>
        private void ItemSelected(object sender, EventArgs e)
        {
            var frame = sender as Frame;
            if (frame is not null)
            {
                var interest = frame.BindingContext as Interest;
                if (interest is not null)
                    interest.IsSelected = !interest.IsSelected;
            }
        }
    }
}
