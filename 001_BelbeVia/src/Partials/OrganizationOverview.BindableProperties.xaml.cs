/*
 * Declares the bindable properties of the OrganizationOverview content view: the
 * OrganizationDetails model it displays, and three commands for opening the website, liking, and
 * opening social links.
 */
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    public partial class OrganizationOverview : ContentView
    {
        /// <summary>
        /// The first argument is the property name that bindings resolve against;
        /// typeof(OrganizationOverview) is the declaring type.
        /// </summary>
        public static BindableProperty ModelProperty = BindableProperty.Create(
            "Model",
            typeof(Models.Ui.OrganizationDetails),
            typeof(OrganizationOverview));

        public static BindableProperty OpenWebsiteCommandProperty =
            BindableProperty.Create("OpenWebsiteCommand", typeof(ICommand), typeof(OrganizationOverview));

        public static BindableProperty LikeCommandProperty =
            BindableProperty.Create("LikeCommand", typeof(ICommand), typeof(OrganizationOverview));

        public static BindableProperty OpenSocialCommandProperty =
            BindableProperty.Create("OpenSocialCommand", typeof(ICommand), typeof(OrganizationOverview));
    }
}
