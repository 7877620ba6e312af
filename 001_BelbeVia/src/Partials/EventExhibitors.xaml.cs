/*
 * View compiled from XAML that receives an exhibitors model and an OpenOrganizationCommand through
 * bindable properties; the CLR wrappers only call GetValue and SetValue, so XAML bindings and code
 * setters share one value.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace BelbeVia.Partials
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventExhibitors : ContentView
	{
		/// <summary>
		/// Both properties default to null and bind two-way unless a binding names another mode.
		/// </summary>
		public static BindableProperty ModelProperty = BindableProperty.Create("Model", typeof(EventExhibitorsModel),
			typeof(EventExhibitors), null, BindingMode.TwoWay);

		public static BindableProperty OpenOrganizationCommandProperty = BindableProperty.Create(
			"OpenOrganizationCommand", typeof(ICommand), typeof(EventExhibitors), null, BindingMode.TwoWay);

		public EventExhibitors()
		{
			InitializeComponent();
		}

		public ICommand OpenOrganizationCommand
		{
			get => (ICommand) GetValue(OpenOrganizationCommandProperty);
			set => SetValue(OpenOrganizationCommandProperty, value);
		}

		public EventExhibitorsModel Model
		{
			get => (EventExhibitorsModel) GetValue(ModelProperty);
			set => SetValue(ModelProperty, value);
		}
	}
}
