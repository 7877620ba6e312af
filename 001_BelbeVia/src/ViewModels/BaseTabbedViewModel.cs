/*
 * Tab view model for Prism's IActiveAware: changing IsActive through SetProperty calls
 * RaiseIsActiveChanged, and the constructor subscribes the overridable OnIsActiveChanged to that
 * event, so subclasses react to tab activation by overriding the hook. IsSelected is a separate
 * bindable flag.
 */
using System;
using Prism;
using Prism.Navigation;

namespace BelbeVia.ViewModels
{
    public class BaseTabbedViewModel : BaseViewModel, IActiveAware
    {
        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }
        public event EventHandler IsActiveChanged;

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public BaseTabbedViewModel(INavigationService navigationService) : base(navigationService)
        {
            IsActiveChanged += OnIsActiveChanged;
        }

        protected virtual void RaiseIsActiveChanged() => IsActiveChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnIsActiveChanged(object sender, EventArgs e) { }
    }
}
