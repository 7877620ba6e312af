/*
 * Creates a Xamarin.Forms content view whose contents come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelbeVia.Services;
using BelbeVia.Controls;
using Xamarin.CommunityToolkit.Effects;
using BelbeVia.Resources;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationOverview : ContentView
    {
    public OrganizationOverview ()
	{

		// Builds the children declared in the XAML; without this call the view stays empty.
		InitializeComponent ();
	}
}}
