/*
 * Android renderer for MainTabbedPage that hides the top tab strip and handles bottom navigation
 * taps itself. Menu item ids serve directly as indexes into the page's children, and id 4 opens a
 * More bottom sheet instead of switching tabs. On first attach it finds the nested
 * BottomNavigationView and registers itself as the item-selected listener. Picking a sheet entry
 * moves to the fifth tab and runs a command on its MorePageViewModel, while dismissing the sheet
 * re-checks the last ordinary tab. The fields items, dialogDismissed and lastTabIndex carry state
 * between these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BelbeVia.Views.MainTabbedPage), typeof(BelbeVia.Droid.Renderers.MyTabbedRenderer))]

namespace BelbeVia.Droid.Renderers
{


    public class MyTabbedRenderer : TabbedPageRenderer, BottomNavigationView.IOnNavigationItemSelectedListener, BottomNavigationView.IOnNavigationItemReselectedListener
    {
        #region Private Fields    



        /// <summary>
        /// Built in OnElementChanged; the More menu is set up on this view, and its checked item is
        /// restored when the sheet closes.
        /// </summary>
        Google.Android.Material.BottomNavigation.BottomNavigationView _bottomNavigationView;
     

      

        /// <summary>
        /// Entries for the More sheet, filled on the first More tap and reused afterwards.
        /// </summary>
        private List<(string title, Xamarin.Forms.ImageSource icon, bool tabEnabled)> items = new List<(string title, Xamarin.Forms.ImageSource icon, bool tabEnabled)>();
        /// <summary>
        /// True while no More sheet is open; only then does a More tap open a new sheet.
        /// </summary>
        private bool dialogDismissed = true;

        private Google.Android.Material.Tabs.TabLayout TabsLayout { get; set; }
        private AndroidX.ViewPager.Widget.ViewPager PagerLayout { get; set; }
        private Xamarin.Forms.TabbedPage CurrentTabbedPage { get; set; }

        #endregion

        #region constructor

        public MyTabbedRenderer(Android.Content.Context context) : base(context)
        {
        }

        #endregion

        #region OverriddenMethods 

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.TabbedPage> e)
        {


            base.OnElementChanged(e);



            var oldElement = e.OldElement;


            // On detach NewElement is null, so the old page is kept for the BarBackground reset
            // below.
            if (e.NewElement != null)
            {
                CurrentTabbedPage = e.NewElement;

            }
            else
            {
                CurrentTabbedPage = e.OldElement;
            }



            // Scans the renderer's direct children for the tab strip and the pager; if several
            // match, the last of each type wins.
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                if (child is Google.Android.Material.Tabs.TabLayout tabs)
                {
                    TabsLayout = tabs;
                }
                else if (child is AndroidX.ViewPager.Widget.ViewPager pager)
                {
                    PagerLayout = pager;
                }





            }


            // A new view is created on each element change, full width and aligned to the parent's
            // bottom, with a generated id.
            var layoutParams = new Android.Widget.RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent)
            {
            };
            layoutParams.AddRule(Android.Widget.LayoutRules.AlignParentBottom);
            _bottomNavigationView = new Google.Android.Material.BottomNavigation.BottomNavigationView(Context)
            {
                LayoutParameters = layoutParams,
                Id = Android.Views.View.GenerateViewId()
            };


      
  

            if (e.NewElement != null)
                e.NewElement.BarBackground = null;
            CurrentTabbedPage.BarBackground = null;

            // Registration runs only on first attach and searches just one level inside each child
            // ViewGroup.
            if (oldElement == null && e.NewElement != null)
            {
                for (int i = 0; i <= ViewGroup.ChildCount - 1; i++)
                {
                    var viewChild = ViewGroup.GetChildAt(i);

                    var viewChildGroup = viewChild as ViewGroup;
                    if (viewChildGroup != null)
                    {
                        for (int o = 0; o <= viewChildGroup.ChildCount - 1; o++)
                        {
                            var innerChild = viewChildGroup.GetChildAt(o);
                            var navigationView = innerChild as BottomNavigationView;
                            if (navigationView != null)
                            {
                                navigationView.SetOnNavigationItemSelectedListener(this);
                            }

                        }
                    }

                }
            }


   
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Setting the tab strip to Gone before the base layout keeps it from taking space on
            // every layout pass.
            if (TabsLayout != null)
            {
                TabsLayout.Visibility = ViewStates.Gone;   
            }

            base.OnLayout(changed, l, t, r, b);
        }

      
        #endregion

 

        #region Bottom navigation listeners  
        public void OnNavigationItemReselected(IMenuItem p0)
        {
            
        }

        /// <summary>
        /// Sheet callback. It switches to the fifth child, which must exist. If that child is a
        /// NavigationPage whose root binds to MorePageViewModel, it selects MorePage, pops to root
        /// and runs one command with GoBackBlocked set. Index 4 opens organizations, 5 stories, any
        /// other profile.
        /// </summary>
        private async void OnMoreItemSelected(int selectedIndex, Google.Android.Material.BottomSheet.BottomSheetDialog dialog)
        {
            Element.CurrentPage = Element.Children[4];

            if (Element.CurrentPage is Xamarin.Forms.NavigationPage navPage)
            {
                if (navPage.RootPage.BindingContext is BelbeVia.ViewModels.MorePageViewModel vm)
                {
                    var parameters = new Prism.Navigation.NavigationParameters();
                    parameters.Add("GoBackBlocked", true);
                    await Prism.Navigation.TabbedPages.INavigationServiceExtensions.SelectTabAsync(vm.NavigationService, "MorePage");


                    await vm.NavigationService.GoBackToRootAsync();
                    switch (selectedIndex)
                    {
                        case 4:
                            vm.NavigateToOrganizationsPage.Execute(parameters);
                            break;
                        case 5:
                            vm.NavigateToStoriesPage.Execute(parameters);
                            break;
                        default:
                            vm.NavigateToProfilePage.Execute(parameters);
                            break;
                    }
                }

            }

            dialog.Dismiss();
            dialogDismissed = true;
            // Detaching the handler before Dispose leaves the dialog with no reference to this
            // renderer.
            dialog.DismissEvent -= OnMoreSheetDismissed;
            dialog.Dispose();
        }

 

 


        /// <summary>
        /// Runs on any sheet dismissal and re-checks the last ordinary tab, clamping to the last
        /// menu item. For example, lastTabIndex 6 with a five-item menu checks item 4. An empty
        /// menu gives -1 and returns early.
        /// </summary>
        private void OnMoreSheetDismissed(object sender, EventArgs e)
        {

            var selectedIndex = lastTabIndex;
            dialogDismissed = true;
            using (var menu = _bottomNavigationView.Menu)
            {
                selectedIndex = Math.Min(selectedIndex, menu.Size() - 1);

                if (selectedIndex < 0)
                {
                    return;
                }

                using (var item = menu.GetItem(selectedIndex))
                {
                    item.SetChecked(true);
                }
            }
            _bottomNavigationView.SelectedItemId = lastTabIndex;
            if (sender is Google.Android.Material.BottomSheet.BottomSheetDialog bsDialog)
                bsDialog.DismissEvent -= OnMoreSheetDismissed;

        }

  
        /// <summary>
        /// Id of the last ordinary item selected; it starts at 0 and is never 4, because both More
        /// branches return before it is set.
        /// </summary>
        int lastTabIndex;
        /// <summary>
        /// Returning true lets the bar show the tapped item as selected and false does not; any
        /// exception is swallowed and reported as false.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem p0)
        {
            try
            {
                var id = p0.ItemId;

                // A More tap while a sheet is open skips this branch and is accepted by the next
                // one without opening another sheet.
                if (id == 4 && dialogDismissed == true)
                {
                    if (!items.Any())
                    {
                        // Takes every child but the last, then appends three fixed entries. With
                        // five children, tabs 0–3 are followed by Organizations at 4, Stories at 5
                        // and Profile at 6.
                        for (int i = 0; i < Element.Children.Count - 1; i++)
                        {
                            items.Add(new(Element.Children[i].Title, Element.Children[i].IconImageSource, true));
                        }

                        var organizationIcon = new Xamarin.Forms.FontImageSource() { Glyph = "\uF1AD", Size = 16, Color = Xamarin.Forms.Color.White, FontFamily = "fa_light" };
                        var storiesIcon = new Xamarin.Forms.FontImageSource() { Glyph = "\uF02D", Size = 16, Color = Xamarin.Forms.Color.White, FontFamily = "fa_light" };
                        var profileIcon = new Xamarin.Forms.FontImageSource() { Glyph = "\uF007", Size = 16, Color = Xamarin.Forms.Color.White, FontFamily = "fa_light" };


                        items.Add(new("Organizations", organizationIcon, true));
                        items.Add(new("Stories", storiesIcon, true));
                        items.Add(new("Profile", profileIcon, true));
                    }



                    CMBottomNavigationViewUtls.SetupMenu(_bottomNavigationView.Menu, CMBottomNavigationViewUtls.MaxItemCount,
                                   items, 0, _bottomNavigationView, this.Context);

                    // The dismissal handler is attached before Show, so closing this sheet reaches
                    // OnMoreSheetDismissed.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        var dialog = await CMBottomNavigationViewUtls.CreateMoreBottomSheet(OnMoreItemSelected,
              Context, items);
                        dialog.DismissEvent += OnMoreSheetDismissed;
                        dialog.Show();
                        dialogDismissed = false;
                    });
                    return false;
                }
                else if (id == 4)
                {
                    return true;
                }

                // An id past the child count leaves the current page unchanged but is still stored
                // in lastTabIndex.
                if (Element.Children.Count > p0.ItemId)
                {
                    Element.CurrentPage = Element.Children[p0.ItemId];
                }


                lastTabIndex = p0.ItemId;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion 
    }
}
