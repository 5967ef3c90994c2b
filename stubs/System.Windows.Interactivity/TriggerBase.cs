// Stand-in for the Blend SDK library System.Windows.Interactivity, written from the project's calls.
using System.Reflection;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>Trigger that runs its Actions (attached to the same object as the trigger) on InvokeActions.</summary>
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal TriggerBase(Type associatedType)
        {
            this.associatedType = associatedType;
            // Stored as a property value so the actions get the trigger as inheritance context.
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        /// <summary>
        /// Runs every action without raising PreviewInvoke first; the library's TriggerBase raises
        /// PreviewInvoke and skips the actions when a handler sets Cancelling.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject) return;
            if (associatedObject != null)
                throw new InvalidOperationException("The trigger is already attached to another object.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(
                    $"{GetType().Name} cannot be attached to {dependencyObject.GetType().Name}; it needs {associatedType.Name}.");
            associatedObject = dependencyObject;
            if (dependencyObject == null) return;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject == null) return;
            OnDetaching();
            associatedObject = null;
            Actions.Detach();
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Trigger that hooks the event named by GetEventName() on its source (SourceObject if set, else the
    /// associated object) and runs its actions with the event args when the event is raised. The handler
    /// delegate targets the trigger itself.
    /// </summary>
    public abstract class EventTriggerBase<T> : TriggerBase<DependencyObject> where T : class
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            "SourceObject", typeof(object), typeof(EventTriggerBase<T>), new PropertyMetadata(OnSourceObjectChanged));

        private static readonly MethodInfo OnEventMethod =
            typeof(EventTriggerBase<T>).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);

        private object hookedSource;
        private EventInfo hookedEvent;
        private Delegate handler;

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        protected abstract string GetEventName();

        protected override void OnAttached()
        {
            base.OnAttached();
            Hook();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            Unhook();
        }

        private void Hook()
        {
            // The source comes only from SourceObject or the associated object; the library's
            // EventTriggerBase can also find it by element name through SourceName, which this
            // stub lacks.
            var source = SourceObject ?? AssociatedObject;
            if (source == null) return;
            if (!(source is T))
            {
                if (SourceObject != null)
                    throw new InvalidOperationException($"{GetType().Name}: SourceObject of type {source.GetType().Name} is not a {typeof(T).Name}.");
                return; // the associated object is not a T: wait for SourceObject
            }
            string eventName = GetEventName();
            var eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
                throw new ArgumentException($"{GetType().Name}: {source.GetType().Name} has no event named '{eventName}'.");
            var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters();
            if (parameters.Length != 2 || !typeof(EventArgs).IsAssignableFrom(parameters[1].ParameterType))
                throw new ArgumentException($"{GetType().Name}: event '{eventName}' does not have an (object, EventArgs) signature.");
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod);
            hookedSource = source;
            hookedEvent = eventInfo;
            eventInfo.AddEventHandler(source, handler); // the source may raise at once (a pending request)
        }

        private void Unhook()
        {
            if (hookedSource == null) return;
            hookedEvent.RemoveEventHandler(hookedSource, handler);
            hookedSource = null;
            hookedEvent = null;
            handler = null;
        }

        /// <summary>Moves the handler to the current source, if attached.</summary>
        private void Rehook()
        {
            if (AssociatedObject == null) return;
            Unhook();
            Hook();
        }

        private void OnEventRaised(object sender, EventArgs e) => InvokeActions(e);

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((EventTriggerBase<T>)d).Rehook();
    }
}
