// Stand-in for Microsoft.Practices.Unity (Unity 2) injection members and resolver overrides,
// written from the project's calls.
using System;

namespace Microsoft.Practices.Unity
{
    public abstract class InjectionMember
    {
    }

    // Builds the registered type by calling the given function on each resolve.
    public class InjectionFactory : InjectionMember
    {
        readonly Func<IUnityContainer, object> factoryFunc;

        public InjectionFactory(Func<IUnityContainer, object> factoryFunc)
        {
            this.factoryFunc = factoryFunc ?? throw new ArgumentNullException(nameof(factoryFunc));
        }

        internal object Create(IUnityContainer container) => factoryFunc(container);
    }

    public abstract class ResolverOverride
    {
        internal abstract global::Unity.Resolution.ResolverOverride CreateInner();
    }

    // Supplies the value of every constructor parameter with this name in the resolve.
    public class ParameterOverride : ResolverOverride
    {
        readonly string parameterName;
        readonly object parameterValue;

        public ParameterOverride(string parameterName, object parameterValue)
        {
            this.parameterName = parameterName;
            this.parameterValue = parameterValue;
        }

        internal override global::Unity.Resolution.ResolverOverride CreateInner()
            => new global::Unity.Resolution.ParameterOverride(parameterName, parameterValue);
    }

    // Supplies the value of every dependency of the given type in the resolve.
    public class DependencyOverride : ResolverOverride
    {
        readonly Type typeToConstruct;
        readonly object dependencyValue;

        public DependencyOverride(Type typeToConstruct, object dependencyValue)
        {
            this.typeToConstruct = typeToConstruct;
            this.dependencyValue = dependencyValue;
        }

        internal override global::Unity.Resolution.ResolverOverride CreateInner()
            => new global::Unity.Resolution.DependencyOverride(typeToConstruct, dependencyValue);
    }

    public class DependencyOverride<T> : DependencyOverride
    {
        public DependencyOverride(object dependencyValue) : base(typeof(T), dependencyValue)
        {
        }
    }
}
