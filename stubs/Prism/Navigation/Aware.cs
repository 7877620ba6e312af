// Stand-in for Prism's page and view-model lifecycle interfaces (Prism.Core, Prism.Forms).
using System;

namespace Prism.Navigation
{
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }
}

namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }
        event EventHandler IsActiveChanged;
    }
}
