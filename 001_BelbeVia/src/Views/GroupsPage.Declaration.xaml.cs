using BelbeVia.Extensions;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using BelbeVia.ViewModels.Popups;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : BaseContentPage {
    }
}
