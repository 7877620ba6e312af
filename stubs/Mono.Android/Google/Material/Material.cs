// Stand-in for Google Material's BottomNavigationView, TabLayout and BottomSheetDialog.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        IOnNavigationItemSelectedListener selectedListener;

        public BottomNavigationView(Context context) : base(context) => Menu = new global::Android.Views.Menu(Select);

        public IMenu Menu { get; }

        // Setting the selected id behaves as a tap on that item.
        public int SelectedItemId
        {
            get
            {
                for (var i = 0; i < Menu.Size(); i++)
                    if (Menu.GetItem(i).IsChecked)
                        return Menu.GetItem(i).ItemId;
                return -1;
            }
            set => Menu.PerformIdentifierAction(value, 0);
        }

        public void SetOnNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => selectedListener = listener;

        // A tap asks the listener; the item becomes the selected one unless the listener returns false.
        bool Select(IMenuItem item)
        {
            if (selectedListener != null && !selectedListener.OnNavigationItemSelected(item))
                return false;
            item.SetChecked(true);
            return true;
        }

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem item);
        }

        public interface IOnNavigationItemReselectedListener
        {
            void OnNavigationItemReselected(IMenuItem item);
        }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : FrameLayout
    {
        public TabLayout(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : global::Android.App.Dialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }
}
