// Stand-in for Prism.PrismApplicationBase and Prism.Unity.PrismApplication (Prism.Forms, Prism.Unity.Forms).
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container { get; }

        // Navigation for the application itself: relative names go on top of whatever is shown.
        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            // Prism.Forms also registers services this stub leaves out, such as its dialog, device
            // and module services.
            var container = new UnityContainerExtension();
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterInstance(typeof(IContainerRegistry), container);
            container.Instance.RegisterFactory<INavigationService>(c => new PageNavigationService(container));
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            container.RegisterForNavigation(typeof(NavigationPage), null, nameof(NavigationPage));
            // Here the app's registrations run before the platform initializer's; Prism.Forms runs
            // the platform initializer first.
            RegisterTypes(container);
            platformInitializer?.RegisterTypes(container);
            NavigationService = container.Resolve<INavigationService>();
            PageNavigationService.WireSystemGoBack(this);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() : base(null) { }

        protected PrismApplication(IPlatformInitializer initializer) : base(initializer) { }
    }
}
