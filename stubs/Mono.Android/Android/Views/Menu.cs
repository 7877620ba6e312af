// Stand-in for Android.Views.IMenu/IMenuItem: a menu's items, their check state, and running an item's action.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Views
{
    public interface IMenu : IDisposable
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);

        void Clear();


        IMenuItem GetItem(int index);

        int Size();

        // Runs the action of the item with this id, as a tap on it does.
        bool PerformIdentifierAction(int id, int flags);
    }

    public interface IMenuItem : IDisposable
    {
        int ItemId { get; }


        bool IsChecked { get; }

        IMenuItem SetChecked(bool @checked);
    }

    // The menu behind IMenu; its owner decides what running an item does.
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();
        readonly Func<IMenuItem, bool> onItemAction;

        public Menu(Func<IMenuItem, bool> onItemAction) => this.onItemAction = onItemAction;

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, itemId, title);
            items.Add(item);
            return item;
        }

        public void Clear() => items.Clear();

        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem GetItem(int index) => items[index];

        public int Size() => items.Count;

        public bool PerformIdentifierAction(int id, int flags)
        {
            var item = FindItem(id);
            return item != null && onItemAction(item);
        }

        // Checking an item unchecks the others, as in a single-choice navigation menu.
        internal void Check(MenuItem item)
        {
            foreach (var other in items)
                other.IsChecked = other == item;
        }

        internal sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            readonly Menu menu;

            public MenuItem(Menu menu, int itemId, string title)
            {
                this.menu = menu;
                ItemId = itemId;
            }

            public int ItemId { get; }

            public bool IsChecked { get; set; }

            public IMenuItem SetChecked(bool @checked)
            {
                if (@checked)
                    menu.Check(this);
                else
                    IsChecked = false;
                return this;
            }
        }
    }
}
