/*
 * Defines a popup page whose layout comes from XAML compiled at build time, with a constructor
 * that only builds that layout.
 */
using System.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using FFImageLoading.Forms;
using BelbeVia.Controls;
using BelbeVia.Resources;
using BelbeVia.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsPopup : PopupPage
    {
        public OptionsPopup()
        {
            // Builds the XAML-declared elements; named elements from the markup stay null until
            // this call runs, so any later constructor code should follow it.
            InitializeComponent();
        }
    }
}
