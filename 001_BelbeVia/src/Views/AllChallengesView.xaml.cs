using System.Collections.ObjectModel;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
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

	// Loads more once any of the last four items appears, as ChallengesPage's list does.
	private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
	{
		if (((ListView)sender).ItemsSource is ObservableCollection<Challenge> items && e.ItemIndex > items.Count - 4)
			(BindingContext as ChallengesPageViewModel)?.LoadMoreCommand.Execute(null);
	}
}
