// Stand-in for Microsoft.Practices.Unity (Unity 2), written from the project's calls.
// The container work is handed on to Unity 5 (package "Unity", namespace Unity).
using System;
using System.Linq;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);
        IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime);
        object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides);
    }

    public class UnityContainer : IUnityContainer
    {
        readonly global::Unity.IUnityContainer inner;

        public UnityContainer()
        {
            var unity5 = new global::Unity.UnityContainer();
            // Unity 2 always takes the longest constructor, even when some of its parameters can
            // only come from overrides; LongestConstructorExtension restores that choice.
            unity5.AddExtension(new LongestConstructorExtension());
            inner = unity5;
            // Constructors asking for IUnityContainer (or this class) get this container.
            inner.RegisterInstance(typeof(IUnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
            inner.RegisterInstance(typeof(UnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            var factory = injectionMembers?.OfType<InjectionFactory>().LastOrDefault();
            if (factory != null)
            {
                var lifetime = (global::Unity.Lifetime.IFactoryLifetimeManager)lifetimeManager?.CreateInner();
                inner.RegisterFactory(from ?? to, name, (c, t, n) => factory.Create(this), lifetime);
            }
            else
            {
                var lifetime = (global::Unity.Lifetime.ITypeLifetimeManager)lifetimeManager?.CreateInner();
                if (lifetime != null && from != null && from != to)
                {
                    // Unity 2 keeps the lifetime on the target type and maps `from` to it, so
                    // resolving either gives the same instance.
                    inner.RegisterType(to, to, name, lifetime);
                    lifetime = null;
                }
                inner.RegisterType(from ?? to, to, name, lifetime);
            }
            return this;
        }

        public IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime)
        {
            // Unity 2 keeps registered instances for the container's life unless told otherwise.
            var manager = (lifetime ?? new ContainerControlledLifetimeManager()).CreateInner();
            inner.RegisterInstance(t, name, instance, (global::Unity.Lifetime.IInstanceLifetimeManager)manager);
            return this;
        }

        public object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides)
        {
            var overrides = (resolverOverrides ?? new ResolverOverride[0]).Select(o => o.CreateInner()).ToArray();
            // A failed resolve throws the exception type of Unity 5, which the container work is
            // handed on to, not the ResolutionFailedException of the Microsoft.Practices.Unity
            // namespace that Unity 2 throws.
            return inner.Resolve(t, name, overrides);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, params InjectionMember[] injectionMembers) where TTo : TFrom
            => container.RegisterType(typeof(TFrom), typeof(TTo), null, null, injectionMembers);

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
            => container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, params InjectionMember[] injectionMembers) where TTo : TFrom
            => container.RegisterType(typeof(TFrom), typeof(TTo), name, null, injectionMembers);

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, params InjectionMember[] injectionMembers)
            => container.RegisterType(null, typeof(T), null, null, injectionMembers);

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            => container.RegisterType(null, typeof(T), null, lifetimeManager, injectionMembers);

        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, params InjectionMember[] injectionMembers)
            => container.RegisterType(from, to, null, null, injectionMembers);

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance)
            => container.RegisterInstance(typeof(T), null, instance, null);

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance, LifetimeManager lifetimeManager)
            => container.RegisterInstance(typeof(T), null, instance, lifetimeManager);

        public static T Resolve<T>(this IUnityContainer container, params ResolverOverride[] overrides)
            => (T)container.Resolve(typeof(T), null, overrides);

        public static T Resolve<T>(this IUnityContainer container, string name, params ResolverOverride[] overrides)
            => (T)container.Resolve(typeof(T), name, overrides);

        public static object Resolve(this IUnityContainer container, Type t, params ResolverOverride[] overrides)
            => container.Resolve(t, null, overrides);
    }
}
