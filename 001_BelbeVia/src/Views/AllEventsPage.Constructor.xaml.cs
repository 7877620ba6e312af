/*
 * Supplies the parameterless constructor for a partial page class derived from BaseContentPage,
 * which only builds the page's layout from its compiled XAML.
 */
using BelbeVia.Common.Models.Dto;
using BelbeVia.Common.Others;
using BelbeVia.Common.Services;
using BelbeVia.Models.Db;
using BelbeVia.Others;
using BelbeVia.Services;
using BelbeVia.Services.Interfaces;
using BelbeVia.ViewModels;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllEventsPage : BaseContentPage
    {
        public AllEventsPage()
        {
            // This call creates the elements declared in XAML and assigns their named fields, so
            // any code touching those elements must come after it.
            InitializeComponent();

        }
    }
}
