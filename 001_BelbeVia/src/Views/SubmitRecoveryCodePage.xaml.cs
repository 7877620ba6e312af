/*
 * A XAML-defined view that only builds its markup when constructed.
 */
using BelbeVia.Resources;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitRecoveryCodePage : ContentView
    {
        public SubmitRecoveryCodePage()
        {
            // Creates the controls from the compiled XAML; named elements are null until this
            // runs.
            InitializeComponent();
        }
    }
}
