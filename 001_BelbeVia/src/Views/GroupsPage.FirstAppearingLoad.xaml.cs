/*
 * Builds the groups page from its XAML and defers the view model's data load until the page's
 * first appearance.
 */
using BelbeVia.Common;
using BelbeVia.Common.Dtos;
using BelbeVia.DataStore;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using BelbeVia.Views.Popups;
using BelbeVia.Views.StaticViews;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : BaseContentPage
    {
        public GroupsPage()
        {
            InitializeComponent();

            // Subscribing here rather than calling Load directly keeps loading out of the
            // constructor; it runs when PageFirstAppearing is raised.
            PageFirstAppearing += (s, e) => { viewModel.DataLoader.Load(); };
        }
    }
}
