using BelbeVia.Helpers;
using BelbeVia.Models.User;
using BelbeVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelbeVia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentDetailsPage : BaseContentPage {
    }
}
