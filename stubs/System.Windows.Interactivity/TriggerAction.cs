// Stand-in for the Blend SDK library System.Windows.Interactivity, written from the project's calls.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>Action run by a trigger; attached to the trigger's associated object.</summary>
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal TriggerAction(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        protected abstract void Invoke(object parameter);

        /// <summary>
        /// Invoke runs whenever the action is attached; the library's TriggerAction also checks
        /// IsEnabled and skips Invoke when it is false.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            if (associatedObject != null) Invoke(parameter);
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject) return;
            if (associatedObject != null)
                throw new InvalidOperationException("The action is already attached to another object.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(
                    $"{GetType().Name} cannot be attached to {dependencyObject.GetType().Name}; it needs {associatedType.Name}.");
            associatedObject = dependencyObject;
            if (dependencyObject != null) OnAttached();
        }

        public void Detach()
        {
            if (associatedObject == null) return;
            OnDetaching();
            associatedObject = null;
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Action that works on a Target: the associated object. OnTargetChanged is called whenever that
    /// target changes (on attach, on load, and to null on detach).
    /// </summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction<DependencyObject> where T : class
    {
        private DependencyObject host;   // the associated object while attached, for target lookup
        private T currentTarget;

        protected T Target => ResolveTarget();

        protected virtual void OnTargetChanged(T oldTarget, T newTarget) { }

        protected override void OnAttached()
        {
            base.OnAttached();
            host = AssociatedObject;
            if (host is FrameworkElement element) element.Loaded += OnAssociatedObjectLoaded;
            UpdateTarget();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (host is FrameworkElement element) element.Loaded -= OnAssociatedObjectLoaded;
            host = null;
            UpdateTarget();
        }

        /// <summary>
        /// The target is always the associated object as T; the library also takes it from
        /// TargetObject or TargetName, which this stub lacks.
        /// </summary>
        private T ResolveTarget() => host as T;

        private void UpdateTarget() => SetCurrentTarget(ResolveTarget());

        private void SetCurrentTarget(T newTarget)
        {
            if (ReferenceEquals(newTarget, currentTarget)) return;
            var oldTarget = currentTarget;
            currentTarget = newTarget;
            OnTargetChanged(oldTarget, newTarget);
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e) => UpdateTarget();
    }
}
