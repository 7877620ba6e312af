/*
 * Selectable ordering choice with display text; IsSelected notifies bound views through
 * SetProperty when it changes.
 */
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class OrderingOptions : BindableBase {
        bool _isSelected;

        public string Text { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
