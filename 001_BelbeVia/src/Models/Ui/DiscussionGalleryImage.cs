/*
 * Gallery image source with a selection flag that notifies bound views through SetProperty when it
 * changes.
 */
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class DiscussionGalleryImage : BindableBase
    {
        bool _isSelected;
        public string Source { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
