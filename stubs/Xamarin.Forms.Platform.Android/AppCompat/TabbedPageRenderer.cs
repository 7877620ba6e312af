// Stand-in for Xamarin.Forms' AppCompat TabbedPageRenderer: tab pages above a bottom navigation bar whose items select them.
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;
using Google.Android.Material.BottomNavigation;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using RelativeLayout = global::Android.Widget.RelativeLayout;

    /// <summary>
    /// Tabs always sit in a bottom bar here, whereas Xamarin.Forms on Android uses a top TabLayout
    /// over a ViewPager unless the page's ToolbarPlacement is Bottom.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>, BottomNavigationView.IOnNavigationItemSelectedListener
    {
        RelativeLayout relativeLayout;
        FrameLayout frameLayout;
        BottomNavigationView bottomNavigationView;

        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        internal override ViewGroup ChildContainer => frameLayout ?? (ViewGroup)this;

        // Tapping item i shows child page i.
        public virtual bool OnNavigationItemSelected(IMenuItem item)
        {
            if (Element.Children.Count > item.ItemId)
                Element.CurrentPage = Element.Children[item.ItemId];
            return true;
        }

        // The pages sit in a frame above the bar, both in a relative layout that is this renderer's child.
        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.PagesChanged -= OnPagesChanged;
            if (e.NewElement == null)
                return;
            if (relativeLayout == null)
            {
                relativeLayout = new RelativeLayout(Context);
                frameLayout = new FrameLayout(Context) { Id = AView.GenerateViewId() };
                var barParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                barParams.AddRule(LayoutRules.AlignParentBottom);
                bottomNavigationView = new BottomNavigationView(Context) { LayoutParameters = barParams, Id = AView.GenerateViewId() };
                relativeLayout.AddView(frameLayout);
                relativeLayout.AddView(bottomNavigationView);
                AddView(relativeLayout);
            }
            bottomNavigationView.SetOnNavigationItemSelectedListener(this);
            e.NewElement.PagesChanged += OnPagesChanged;
            SetupMenu();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(TabbedPage.CurrentPage))
                CheckCurrentItem();
        }

        void OnPagesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => SetupMenu();

        // One item per child page, its id the page's index.
        void SetupMenu()
        {
            var menu = bottomNavigationView.Menu;
            menu.Clear();
            for (var i = 0; i < Element.Children.Count; i++)
                menu.Add(0, i, 0, Element.Children[i].Title);
            CheckCurrentItem();
        }

        void CheckCurrentItem()
        {
            var index = Element.Children.IndexOf(Element.CurrentPage);
            if (index >= 0 && index < bottomNavigationView.Menu.Size())
                bottomNavigationView.Menu.GetItem(index).SetChecked(true);
        }
    }
}
