/*
 * Hosts a bindable EventScheduleModel for use in XAML and gives three tap handlers that each open
 * one picker, for session date, time or type. Each handler queues its work on the main thread,
 * drops the picker's focus if it already has it, then focuses it again.
 */
using BelbeVia.Models.Ui;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventSessions : ContentView
    {
        private EventSessions control;
        private Picker pck_SelectedSessionDate;
        private Picker pck_SelectedSessionTime;
        private Picker pck_SelectedSessionType;

        public EventSessions()
        {
            InitializeComponent();
        }

        public EventScheduleModel Model
        {
            get { return (EventScheduleModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

	    /// <summary>
	    /// Changing Model through SetValue lets XAML bindings update it; when nothing is set it
	    /// holds the type's default.
	    /// </summary>
	    public static BindableProperty ModelProperty = BindableProperty.Create(
		    propertyName: "Model",
		    returnType: typeof(EventScheduleModel),
		    declaringType: typeof(EventSessions),
		    defaultValue: default(EventScheduleModel)
	    );

        #region Pickers

        private void stlSessionDatePicker_Click(object sender, EventArgs e)
        {
            // Focus changes are queued on the main thread because they act on native controls.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocusing first means Focus below always starts from an unfocused picker, so a
                // repeated tap still calls Focus on a cleared state.
                if (pck_SelectedSessionDate.IsFocused)
                {
                    pck_SelectedSessionDate.Unfocus();
                }
                pck_SelectedSessionDate.Focus();
            });
        }

        private void stlSessionTimePicker_Click(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Same unfocus-then-focus order as the date picker.
                if (pck_SelectedSessionTime.IsFocused)
                {
                    pck_SelectedSessionTime.Unfocus();
                }
                pck_SelectedSessionTime.Focus();
            });
        }

        private void stlSessionTypePicker_Click(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Same unfocus-then-focus order as the date picker.
                if (pck_SelectedSessionType.IsFocused)
                {
                    pck_SelectedSessionType.Unfocus();
                }
                pck_SelectedSessionType.Focus();
            });
        }

        #endregion
    }
}
