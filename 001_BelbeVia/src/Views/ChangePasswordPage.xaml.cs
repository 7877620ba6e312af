/*
 * Code-behind for a XAML-defined page deriving from BaseContentPage, with no logic beyond loading
 * its markup.
 */
using BelbeVia.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : BaseContentPage
    {
        public ChangePasswordPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
