/*
 * Selectable membership entry that implements INotifyPropertyChanged by hand rather than through
 * BindableBase.
 */
using System.ComponentModel;

using Xamarin.Forms;

namespace BelbeVia.Models.Ui
{
    public class Membership : INotifyPropertyChanged
    {
        bool _selected;

        public int Id { get; set; }

        public string Name { get; set; }

        public bool Selected {
            get
            {
                return _selected;
            }

            set
            {
                // The equality check raises PropertyChanged only on a real change, so bound views
                // are not refreshed needlessly.
                if (_selected != value)
                {
                    _selected = value;

                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged( string propertyName)
        {
            // The null-conditional invoke skips raising when no handler is attached; derived
            // classes may override this method.
            PropertyChanged?.Invoke(
                            this,
                            new PropertyChangedEventArgs(propertyName));
        }
    }
}
