/*
 * Code-behind for a Rg.Plugins.Popup page whose layout is defined in compiled XAML.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTagsToStoryPopup : PopupPage
    {
        #region Constructors

        public AddTagsToStoryPopup()
        {
            // Loads the XAML-defined controls; named elements stay null until this call runs.
            InitializeComponent ();
        }

        #endregion
    }
}
