/*
 * Code-behind for a popup page whose layout comes entirely from its compiled XAML, with no added
 * logic.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Enums;

namespace BelbeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UncompleteChallengePopupPage : PopupPage
    {
		public UncompleteChallengePopupPage ()
		{
			// Builds the XAML-defined content; named elements are null until this runs.
			InitializeComponent ();
		}
	}
}
