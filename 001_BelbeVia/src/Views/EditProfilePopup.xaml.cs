/*
 * Code-behind for a popup page that only builds its XAML-defined layout.
 */
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditProfilePopup : PopupPage
	{
		public EditProfilePopup()
		{
			// Creates the XAML-declared controls, which must exist before any named element is
			// used.
			InitializeComponent();
		}
	}
}
