// Stand-in for the Blend SDK library System.Windows.Interactivity, written from the project's calls.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Collection of attachable items. Once the collection is attached to an object, items added to it
    /// are attached to that object and removed items are detached, also when it is filled from XAML.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> snapshot = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject) return;
            if (associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another object.");
            associatedObject = dependencyObject;
            if (dependencyObject == null) return;
            foreach (T item in this) item.Attach(dependencyObject);
        }

        public void Detach()
        {
            if (associatedObject == null) return;
            foreach (T item in this) item.Detach();
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The snapshot tells which items left on a Reset (Clear), which gives no OldItems.
            var removed = snapshot.Concat(e.OldItems?.Cast<T>() ?? Enumerable.Empty<T>()).Except(this).ToList();
            var added = this.Except(snapshot).ToList();
            snapshot.Clear();
            snapshot.AddRange(this);
            foreach (T item in removed) item.Detach();
            if (associatedObject != null)
                foreach (T item in added) item.Attach(associatedObject);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }
}
