// Stand-in for Prism.Ioc (Prism.Core + Prism.Unity.Forms): the registry and provider over a Unity container.
using System;
using System.Collections.Generic;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterForNavigation(Type view, Type viewModel, string name);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) =>
            registry.RegisterForNavigation(typeof(TView), null, name);

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) =>
            registry.RegisterForNavigation(typeof(TView), typeof(TViewModel), name);
    }

    // The application's container: Unity, plus the names and view models pages are registered with.
    class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        public IUnityContainer Instance { get; } = new UnityContainer();
        public Dictionary<string, Type> Pages { get; } = new Dictionary<string, Type>();
        public Dictionary<Type, Type> ViewModels { get; } = new Dictionary<Type, Type>();
        public bool PopupNavigation { get; set; }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name, Type overrideType, object overrideValue) =>
            Instance.Resolve(type, name, new DependencyOverride(overrideType, overrideValue));

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public void RegisterInstance(Type type, object instance) => Instance.RegisterInstance(type, instance);

        public IContainerRegistry RegisterForNavigation(Type view, Type viewModel, string name)
        {
            name = name ?? view.Name;
            // Views are built with their parameterless constructor when they have one (NavigationPage has two).
            if (view.GetConstructor(Type.EmptyTypes) != null)
                Instance.RegisterType(typeof(object), view, name, new InjectionConstructor());
            else
                Instance.RegisterType(typeof(object), view, name);
            Pages[name] = view;
            if (viewModel != null)
                ViewModels[view] = viewModel;
            return this;
        }
    }
}
