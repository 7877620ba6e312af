/*
 * Parses this page's XAML at runtime to build its controls, then binds the element named "page" to
 * a field.
 */
using BelbeVia.Common;
using BelbeVia.Constants;
using BelbeVia.Models.Ui;
using BelbeVia.Services.RestServices;
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class AllEventsPage
    {
        void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(AllEventsPage));
            // Must run after LoadFromXaml, which registers the names; a missing name leaves null,
            // a wrong type throws.
            page = (BaseContentPage)FindByName("page");
        }
    }
}
