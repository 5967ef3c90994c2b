// Stand-in for the Blend SDK library System.Windows.Interactivity, written from the project's calls.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// Attached Behaviors and Triggers collections. Get* creates the collection on first call and stores
    /// it on the object, which attaches it (and so its items) to the object. The properties are
    /// registered under "Shadow" names so that XAML always goes through Get* and adds to that collection.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnCollectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(obj);
        }
    }
}
