/*
 * A Xamarin.Forms view that exposes a schedule model and a session-navigation command as bindable
 * properties for its XAML, and opens the date picker declared in that XAML when its handler is
 * raised.
 */
using BelbeVia.Models.Ui;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventSchedule : ContentView
	{
        /// <summary>
        /// Defaults to null and binds one-way, so the view only reads the model it is given.
        /// </summary>
        public static BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(EventScheduleModel), typeof(EventSchedule), null, BindingMode.OneWay);
        public EventScheduleModel Model { get { return (EventScheduleModel)GetValue(ModelProperty); } set { SetValue(ModelProperty, value); } }

        public static BindableProperty NavigateToSessionCommandProperty = BindableProperty.Create(nameof(NavigateToSessionCommand), typeof(System.Windows.Input.ICommand), typeof(EventSchedule), null, BindingMode.OneWay);
        public System.Windows.Input.ICommand NavigateToSessionCommand { get { return (System.Windows.Input.ICommand)GetValue(NavigateToSessionCommandProperty); } set { SetValue(NavigateToSessionCommandProperty, value); } }

        public EventSchedule()
		{
			InitializeComponent ();
		}

        private void stlScheduleDatePicker_Click(object sender, EventArgs e)
        {
            // Focus changes are UI operations, so they are posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // If the picker already has focus, unfocusing it first lets the following Focus
                // call take effect again.
                if (pck_SelectedScheduleDate.IsFocused)
                {
                    pck_SelectedScheduleDate.Unfocus();
                }
                pck_SelectedScheduleDate.Focus();
            });
        }
    }
}
