using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AllChallengesView : ContentView
{
	private Entry searchEntry;

	public AllChallengesView()
	{
		// Loads the compiled layout; named elements stay null until this runs.
		InitializeComponent();
	}
}
