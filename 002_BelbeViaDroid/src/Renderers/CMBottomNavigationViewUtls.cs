using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.BottomSheet;
using Xamarin.Forms;

namespace BelbeVia.Droid.Renderers
{
    /// <summary>
    /// The bottom navigation's menu and its "More" sheet. A bottom navigation shows at most
    /// MaxItemCount items: with more tabs, the last item is "More", and the sheet lists the items
    /// from that index on. An item's id is its index in the list.
    /// </summary>
    public static class CMBottomNavigationViewUtls
    {
        public const int MaxItemCount = 5;

        public static void SetupMenu(IMenu menu, int maxBottomItems,
            List<(string title, ImageSource icon, bool tabEnabled)> items, int currentIndex,
            BottomNavigationView bottomView, Context context)
        {
            menu.Clear();

            var showMore = items.Count > maxBottomItems;
            var end = showMore ? maxBottomItems - 1 : items.Count;
            for (int i = 0; i < end; i++)
            {
                menu.Add(0, i, 0, items[i].title);
            }
            if (showMore)
            {
                menu.Add(0, maxBottomItems - 1, 0, "More");
            }

            var selected = Math.Min(currentIndex, menu.Size() - 1);
            if (selected >= 0)
            {
                menu.GetItem(selected).SetChecked(true);
            }
        }

        /// <summary>
        /// A sheet with one row (icon glyph and title) per item from MaxItemCount - 1 on; a tap on a
        /// row calls selectCallback with the item's index and the sheet. The caller shows it.
        /// </summary>
        public static Task<BottomSheetDialog> CreateMoreBottomSheet(Action<int, BottomSheetDialog> selectCallback,
            Context context, List<(string title, ImageSource icon, bool tabEnabled)> items)
        {
            var bottomSheetDialog = new BottomSheetDialog(context);
            var bottomSheetLayout = new LinearLayout(context) { Orientation = Orientation.Vertical };

            for (int i = MaxItemCount - 1; i < items.Count; i++)
            {
                var index = i;
                var item = items[i];

                var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
                var icon = new TextView(context) { Text = (item.icon as FontImageSource)?.Glyph };
                var title = new TextView(context) { Text = item.title };
                row.AddView(icon);
                row.AddView(title);
                row.Click += (sender, e) => selectCallback(index, bottomSheetDialog);

                bottomSheetLayout.AddView(row);
            }

            bottomSheetDialog.SetContentView(bottomSheetLayout);
            return Task.FromResult(bottomSheetDialog);
        }
    }
}
