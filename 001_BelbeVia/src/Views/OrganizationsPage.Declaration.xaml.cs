using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVia.ViewModels;
using BelbeVia.Models.Responses;
using BelbeVia.Models.Ui;
using BelbeVia.Services;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationsPage : BaseContentPage
    {
    }
}
