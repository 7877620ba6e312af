/*
 * Code-behind for a page listing organizations, with memberships and interest groups shown in
 * bindable layouts whose item templates are built in code by the constructor. The organizations
 * list asks the bound OrganizationsPageViewModel for more data as the user nears its end, and that
 * view model also decides whether back navigation is allowed. The membership row handlers rely on
 * a fixed visual tree (outer StackLayout, Grid, inner StackLayouts) to keep each label's colour
 * matched to its checkbox.
 */
using System;
using System.Linq;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace BelbeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrganizationsPage : BaseContentPage
	{
		public OrganizationsPage()
		{
			InitializeComponent();
			organizationsList.ItemTemplate = CreateOrganizationTemplate();
			BindableLayout.SetItemTemplate(membershipsList, new DataTemplate(CreateMembershipItem));
			// The interest-group template wraps a template that must exist in the list's resources
			// under "interestTemplate".
			BindableLayout.SetItemTemplate(interestGroupsList, CreateInterestGroupTemplate((DataTemplate)interestGroupsList.Resources["interestTemplate"]));
		}

		void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			var index = e.ItemIndex;
			var dataSource = ((sender as ListView).ItemsSource as System.Collections.ObjectModel.ObservableCollection<Organization>);
			// Triggers when any of the last three items appears: with 20 items, indices 17, 18 and
			// 19 pass 19 > 16.
			if (dataSource != null && index > dataSource.Count - 4)
			{
				(BindingContext as OrganizationsPageViewModel).LoadMoreCommand?.Execute(null);
			}
		}

		void ToggleSearchTapped(object sender, EventArgs e)
		{
			var vm = BindingContext as OrganizationsPageViewModel;
			// Acts only when a view model is bound and its search is off.
			if (vm != null && !vm.IsSearchOn)
			{
				searchEntry.IsEnabled = false;
				searchEntry.IsEnabled = true;
			}
		}

		void slMembershipsItem_Tapped(object sender, EventArgs e)
		{
			var currrentStack = (sender as StackLayout);
			if (currrentStack != null)
			{
				var slMembershipsItemChildren = currrentStack.Children;
				// The label is the first child of the Grid's first StackLayout, and the checkbox
				// is the first child of its last StackLayout.
				var currrentLabel = (((slMembershipsItemChildren.First() as Grid).Children.First() as StackLayout).Children.First() as Label);
				var currrentCheckBox = (((slMembershipsItemChildren.First() as Grid).Children.Last() as StackLayout).Children.First() as CheckBox);
				// A tap flips the checkbox and sets the label to orange when checked and white
				// when not.
				if (currrentCheckBox.IsChecked)
				{
					currrentLabel.TextColor = Color.FromHex("#FFFFFF");
					currrentCheckBox.IsChecked = false;
				}
				else
				{
					currrentLabel.TextColor = Color.FromHex("#DB5629");
					currrentCheckBox.IsChecked = true;
				}
			}
		}

		private void cb_CheckChanged(object sender, EventArgs e)
		{
			var currrentCheckBox = (sender as CheckBox);
			// The checkbox's grandparent is the row Grid, so the same label as in the tap handler
			// is found.
			var currrentLabel = (((currrentCheckBox.Parent.Parent as Grid).Children.First() as StackLayout).Children.First() as Label);
			if (currrentCheckBox.IsChecked)
			{
				currrentLabel.TextColor = Color.FromHex("#DB5629");
			}
			else
			{
				currrentLabel.TextColor = Color.FromHex("#FFFFFF");
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true makes the page handle the back press itself, so navigation is blocked
			// while GoBackBlocked is set.
			return (BindingContext as OrganizationsPageViewModel).GoBackBlocked;
		}
	}
}
