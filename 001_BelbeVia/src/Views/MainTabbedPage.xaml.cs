/*
 * Builds the app's main tab bar from its XAML, then removes some tabs by title to leave one set of
 * tabs. When the current tab changes, it marks that tab's root view model as selected and clears
 * the flag on the previously selected one, so at most one view model handled here stays flagged.
 */
using BelbeVia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : TabbedPage
    {
        BaseTabbedViewModel _currentPageViewModel;
        Page lastSelectedPage;
        List<Page> pages;
        public MainTabbedPage()
        {

            InitializeComponent();

            // Has to run after InitializeComponent, because the tabs it removes are created by the
            // XAML.
            SetMMPages();
        }

        void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            // A tab counts only if it is a NavigationPage whose root page has a
            // BaseTabbedViewModel; any other tab leaves the previous view model flagged.
            if (CurrentPage is NavigationPage navPage && navPage.RootPage.BindingContext is BaseTabbedViewModel viewModel)
            {
                // Index is counted after tab removal, so at least five tabs must remain.
                if (CurrentPage == Children[4])
                {
                    if (_currentPageViewModel != null)
                        _currentPageViewModel.IsSelected = false;
                    viewModel.IsSelected = true;
                    _currentPageViewModel = viewModel;
                }
                else
                { 
                    if (_currentPageViewModel != null)
                        _currentPageViewModel.IsSelected = false;
                    viewModel.IsSelected = true;
                    _currentPageViewModel = viewModel;
                    // lastSelectedPage remembers the last selected tab other than the one at index 4.
                    if (CurrentPage == lastSelectedPage)
                        return;
                    if (CurrentPage != Children[4])
                        lastSelectedPage = CurrentPage;

                }

            }
        }
        void SetOAATPages()
        {
            Children.Remove(Children.FirstOrDefault(c => c.Title == "More"));
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Events"));
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Organizations"));
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Groups"));
        }

        void SetMMPages()
        {
            // Each call removes only the first tab whose title matches exactly.
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Challenges"));
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Stories"));
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Organizations"));
            Children.Remove(Children.FirstOrDefault(c => c.Title == "Profile"));
        }
    }
}
