// Stand-in for Prism (not served here): the container behind IContainerExtension (the DryIoc one in Prism), resolving by reflection.
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Ioc
{
    // Registrations are kept per (service type, name); a single resolve takes the last one, IEnumerable<T> takes all.
    // Unregistered concrete classes are built on Resolve (as Prism's container does), picking the public
    // constructor with the most parameters that can all be resolved. Scoped services live in the root
    // scope unless resolved through a scope from CreateScope().
    public class ContainerExtension : IContainerExtension, IServiceProvider, IServiceScopeFactory
    {
        private enum Life { Singleton, Scoped, Transient }

        private sealed class Registration
        {
            public Type Implementation;
            public object Instance;
            public Func<IServiceProvider, object> Factory;
            public Life Life;
        }

        private sealed class Scope : IServiceScope, IServiceProvider, IServiceScopeFactory
        {
            private readonly ContainerExtension _container;
            public readonly Dictionary<Registration, object> Cache = new();
            public Scope(ContainerExtension container) => _container = container;
            public IServiceProvider ServiceProvider => this;
            public object GetService(Type serviceType) => _container.Get(serviceType, null, this, false);
            public IServiceScope CreateScope() => _container.CreateScope();
            public void Dispose()
            {
                lock (_container._gate)
                    foreach (var d in Cache.Values.OfType<IDisposable>()) d.Dispose();
            }
        }

        private readonly Dictionary<(Type, string), List<Registration>> _registrations = new();
        private readonly object _gate = new();
        private readonly Scope _root;
        [ThreadStatic] private static int _depth;

        public ContainerExtension() => _root = new Scope(this);

        private IContainerRegistry Add(Type service, string name, Registration registration)
        {
            lock (_gate)
            {
                if (!_registrations.TryGetValue((service, name), out var list)) _registrations[(service, name)] = list = new();
                list.Add(registration);
            }
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance) => RegisterInstance(type, instance, null);
        public IContainerRegistry RegisterInstance(Type type, object instance, string name) => Add(type, name, new Registration { Instance = instance, Life = Life.Singleton });
        public IContainerRegistry RegisterSingleton(Type from, Type to) => RegisterSingleton(from, to, null);
        public IContainerRegistry RegisterSingleton(Type from, Type to, string name) => Add(from, name, new Registration { Implementation = to, Life = Life.Singleton });
        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod) => Add(type, null, new Registration { Factory = _ => factoryMethod(this), Life = Life.Singleton });
        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);
        public IContainerRegistry Register(Type from, Type to, string name) => Add(from, name, new Registration { Implementation = to, Life = Life.Transient });
        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod) => Add(type, null, new Registration { Factory = _ => factoryMethod(this), Life = Life.Transient });
        public IContainerRegistry RegisterScoped(Type from, Type to) => Add(from, null, new Registration { Implementation = to, Life = Life.Scoped });

        // Takes a Microsoft.Extensions.DependencyInjection registration (keyed ones become named registrations).
        public void Register(ServiceDescriptor d)
        {
            var life = d.Lifetime == ServiceLifetime.Singleton ? Life.Singleton : d.Lifetime == ServiceLifetime.Scoped ? Life.Scoped : Life.Transient;
            if (d.IsKeyedService)
            {
                var key = d.ServiceKey;
                var keyedFactory = d.KeyedImplementationFactory;
                Add(d.ServiceType, key?.ToString(), new Registration
                {
                    Life = life, Implementation = d.KeyedImplementationType, Instance = d.KeyedImplementationInstance,
                    Factory = keyedFactory == null ? null : sp => keyedFactory(sp, key)
                });
            }
            else
                Add(d.ServiceType, null, new Registration { Life = life, Implementation = d.ImplementationType, Instance = d.ImplementationInstance, Factory = d.ImplementationFactory });
        }

        public bool IsRegistered(Type type) => IsRegistered(type, null);
        public bool IsRegistered(Type type, string name) { lock (_gate) return _registrations.ContainsKey((type, name)); }

        // The implementation type last registered for a service and name (e.g. the view registered for a navigation name).
        public Type GetRegistrationType(Type service, string name)
        {
            lock (_gate) return _registrations.TryGetValue((service, name), out var l) ? l[^1].Implementation ?? l[^1].Instance?.GetType() : null;
        }

        public object Resolve(Type type) => Get(type, null, _root, true);
        public object Resolve(Type type, string name) => Get(type, name, _root, true);
        public object GetService(Type serviceType) => Get(serviceType, null, _root, false);
        public IServiceScope CreateScope() => new Scope(this);
        public void FinalizeExtension() { }

        private List<Registration> Find(Type type, string name)
        {
            lock (_gate)
            {
                if (_registrations.TryGetValue((type, name), out var list)) return list;
                if (!type.IsConstructedGenericType || !_registrations.TryGetValue((type.GetGenericTypeDefinition(), name), out var open)) return null;
                var closed = open.Where(r => r.Implementation != null).Select(r => new Registration
                {
                    Life = r.Life,
                    Implementation = r.Implementation.IsGenericTypeDefinition ? r.Implementation.MakeGenericType(type.GenericTypeArguments) : r.Implementation
                }).ToList();
                return _registrations[(type, name)] = closed;
            }
        }

        private object Get(Type type, string name, Scope scope, bool build)
        {
            if (++_depth > 64) { _depth--; throw new InvalidOperationException($"Resolving {type.FullName} goes too deep (circular dependency?)."); }
            try
            {
                var list = Find(type, name);
                if (list != null && list.Count > 0) return Build(list[^1], scope);
                if (name == null)
                {
                    if (type == typeof(IServiceProvider)) return scope == _root ? this : scope;
                    if (type == typeof(IServiceScopeFactory)) return this;
                    if (type == typeof(IContainerProvider) || type == typeof(IContainerRegistry) || type == typeof(IContainerExtension)) return this;
                    if (type.IsConstructedGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    {
                        var itemType = type.GenericTypeArguments[0];
                        var items = Find(itemType, null) ?? new List<Registration>();
                        var array = Array.CreateInstance(itemType, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(Build(items[i], scope), i);
                        return array;
                    }
                    if (build && CanConstruct(type)) return Construct(type, scope);
                }
                if (!build) return null;
                throw new InvalidOperationException($"Cannot resolve {type.FullName}{(name == null ? "" : $" named '{name}'")}: it is not registered.");
            }
            finally { _depth--; }
        }

        private object Build(Registration r, Scope scope)
        {
            if (r.Instance != null) return r.Instance;
            if (r.Life == Life.Transient) return Create(r, scope);
            var owner = r.Life == Life.Singleton ? _root : scope;
            lock (_gate)
                if (owner.Cache.TryGetValue(r, out var cached)) return cached;
            var created = Create(r, owner);
            lock (_gate)
            {
                if (owner.Cache.TryGetValue(r, out var cached)) return cached;
                return owner.Cache[r] = created;
            }
        }

        private object Create(Registration r, Scope scope)
            => r.Factory != null ? r.Factory(scope == _root ? this : scope) : Construct(r.Implementation, scope);

        private static bool CanConstruct(Type t)
            => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t != typeof(string) && !t.IsArray
               && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructors().Length > 0;

        private bool CanResolve(Type t)
            => Find(t, null) is { Count: > 0 } || CanConstruct(t) || t == typeof(IServiceProvider) || t == typeof(IServiceScopeFactory)
               || t == typeof(IContainerProvider) || t == typeof(IContainerRegistry) || t == typeof(IContainerExtension)
               || (t.IsConstructedGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));

        private object Construct(Type type, Scope scope)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue)) continue;
                var args = parameters.Select(p => CanResolve(p.ParameterType) ? Get(p.ParameterType, null, scope, true) : p.DefaultValue).ToArray();
                try { return ctor.Invoke(args); }
                catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            throw new InvalidOperationException($"Cannot create {type.FullName}: no public constructor whose parameters can all be resolved.");
        }
    }

    public static class ServiceCollectionContainerExtensions
    {
        // Hands Microsoft.Extensions.DependencyInjection registrations (AddDbContext, AddSingleton...) to the container.
        public static IContainerRegistry RegisterServices(this IContainerRegistry registry, Action<IServiceCollection> registerServices)
        {
            var container = registry as ContainerExtension ?? throw new NotSupportedException("RegisterServices needs the Prism stand-in container.");
            var services = new ServiceCollection();
            registerServices(services);
            foreach (var d in services) container.Register(d);
            return registry;
        }
    }
}
