/*
 * Code-behind for a popup page built on PopUpBase, whose only logic is loading its compiled XAML
 * layout.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactLeadersPopup : PopUpBase
    {
        public ContactLeadersPopup()
        {
            // Builds the XAML-declared elements, so any code that uses named controls must run
            // after this call.
            InitializeComponent();
        }
    }
}
