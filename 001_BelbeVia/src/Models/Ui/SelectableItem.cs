using System;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    /// <summary>
    /// An option of the selection popup; Callback runs when it is picked.
    /// </summary>
    public class SelectableItem
    {
        public int Id { get; set; }
        public string Icon { get; set; }
        public string Text { get; set; }
        public Action Callback { get; set; }
    }

    /// <summary>
    /// A choice in a radio list; IsSelected raises change notifications for the list's triggers.
    /// </summary>
    public class SelectionItem : BindableBase
    {
        bool _isSelected;
        public string Title { get; set; }
        public string Description { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }

    /// <summary>
    /// An entry of the More menu.
    /// </summary>
    public class PageModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
