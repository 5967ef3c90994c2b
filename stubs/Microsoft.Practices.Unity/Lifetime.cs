// Stand-in for Microsoft.Practices.Unity (Unity 2) lifetime managers, written from the project's calls.
namespace Microsoft.Practices.Unity
{
    public abstract class LifetimeManager
    {
        // Unity 5 needs a fresh manager for each registration.
        internal abstract global::Unity.Lifetime.LifetimeManager CreateInner();
    }

    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager CreateInner() => new global::Unity.Lifetime.ContainerControlledLifetimeManager();
    }
}
