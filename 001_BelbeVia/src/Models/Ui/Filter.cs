/*
 * Selectable filter entry with an id and name; IsSelected notifies bound views only when its value
 * changes.
 */
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Filter : BindableBase
    {
        bool _isSelected;

        public int Id { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public string Name { get; set; }
    }
}
