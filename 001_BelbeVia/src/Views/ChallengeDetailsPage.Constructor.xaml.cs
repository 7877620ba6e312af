/*
 * Supplies the page's parameterless constructor, which only loads the XAML layout compiled for
 * this partial class.
 */
using FFImageLoading.Forms;
using BelbeVia.Common.Constants;
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Models.App;
using BelbeVia.Models.App.Analytics;
using BelbeVia.Models.Service;
using BelbeVia.Models.Ui;
using BelbeVia.Models.Ui.UpdateUi;
using BelbeVia.Services;
using BelbeVia.Utils.Common;
using BelbeVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChallengeDetailsPage : BaseContentPage
    {
        public ChallengeDetailsPage()
        {
            // Creates the XAML-declared controls and assigns their named fields, so any code using
            // those fields must run after this call.
            InitializeComponent();
        }
    }
}
