using System.Runtime.CompilerServices;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using BelbeVia.ViewModels;
using BelbeVia.Models.Ui;

using Prism.AppModel;
using Prism.Unity;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services;
using Prism.Navigation;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDetailsPage : BaseContentPage
    {
    }
}
