// Stand-in for Prism (not served here): IContainerRegistry, IContainerProvider, IContainerExtension and their generic helpers.
namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterInstance(Type type, object instance, string name);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to, string name);
        IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod);
        IContainerRegistry RegisterScoped(Type from, Type to);
        bool IsRegistered(Type type);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; }
        public static IContainerProvider Container => Current;
        public static void SetContainerExtension(IContainerExtension container) => Current = container;
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry r, TInterface instance) => r.RegisterInstance(typeof(TInterface), instance);
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry r, TInterface instance, string name) => r.RegisterInstance(typeof(TInterface), instance, name);
        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry r) => r.RegisterSingleton(typeof(T), typeof(T));
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry r, string name) where TTo : TFrom => r.RegisterSingleton(typeof(TFrom), typeof(TTo), name);
        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry r, Func<IContainerProvider, object> factoryMethod) => r.RegisterSingleton(typeof(T), factoryMethod);
        public static IContainerRegistry Register<T>(this IContainerRegistry r) => r.Register(typeof(T), typeof(T));
        public static IContainerRegistry Register<T>(this IContainerRegistry r, string name) => r.Register(typeof(T), typeof(T), name);
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.Register(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry r, string name) where TTo : TFrom => r.Register(typeof(TFrom), typeof(TTo), name);
        public static IContainerRegistry Register<T>(this IContainerRegistry r, Func<IContainerProvider, object> factoryMethod) => r.Register(typeof(T), factoryMethod);
        public static IContainerRegistry RegisterScoped<T>(this IContainerRegistry r) => r.RegisterScoped(typeof(T), typeof(T));
        public static IContainerRegistry RegisterScoped<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.RegisterScoped(typeof(TFrom), typeof(TTo));
        public static bool IsRegistered<T>(this IContainerRegistry r) => r.IsRegistered(typeof(T));
        public static bool IsRegistered<T>(this IContainerRegistry r, string name) => r.IsRegistered(typeof(T), name);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider p) => (T)p.Resolve(typeof(T));
        public static T Resolve<T>(this IContainerProvider p, string name) => (T)p.Resolve(typeof(T), name);
    }
}
