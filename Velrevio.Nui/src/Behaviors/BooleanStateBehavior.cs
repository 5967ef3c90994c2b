using System.Windows;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Behavior used to switch between states based on a boolean property.
    /// </summary>
    public class BooleanStateBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Convert the boolean property into the state of the associated object.
        /// </summary>
        public bool Source
        {
            get { return (bool)GetValue(SourceProperty); }
            set { base.SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Used the visual state of the associated object when the value is true.
        /// </summary>
        public string TrueState
        {
            get { return (string)GetValue(TrueStateProperty); }
            set { base.SetValue(TrueStateProperty, value); }
        }

        /// <summary>
        /// Used the visual state of the associated object when the source is false.
        /// </summary>
        public string FalseState
        {
            get { return (string)GetValue(FalseStateProperty); }
            set { base.SetValue(FalseStateProperty, value); }
        }

        /// <summary>
        /// Called whenever Source, TrueState or FalseState has changed.
        /// </summary>
        /// <param name="d">The dependency object that the mapping is performed on.</param>
        /// <param name="e">The mapping parameters.</param>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BooleanStateBehavior behavior = d as BooleanStateBehavior;
            // While the element is not loaded, changes are not applied here; the Loaded handler
            // applies the current values.
            if (behavior.AssociatedObject != null && behavior.AssociatedObject.IsLoaded)
            {
                behavior.ApplyState();
            }
        }

        /// <summary>
        /// Called when the behavior is activated on an element.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
        }

        /// <summary>
        /// Called when the behavior is deactivated on an element.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
        }

        /// <summary>
        /// Called when the framework element with this behavior is loaded.
        /// </summary>
        /// <param name="sender">The sender in the load event.</param>
        /// <param name="e">The load event args.</param>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, so a change made while the element was unloaded is shown; changes
            // while it stays loaded come through ValueChanged.
            this.ApplyState();
        }

        /// <summary>
        /// Apply the correct state to the associated object.
        /// </summary>
        private void ApplyState()
        {
            // A null or unknown state name makes GoToElementState return false, so the element
            // keeps its current state.
            VisualStateManager.GoToElementState(this.AssociatedObject, this.Source ? TrueState : FalseState, true);
        }

        /// <summary>
        /// All three properties share one callback, so changing either state name re-applies the
        /// state immediately.
        /// </summary>
        public static DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(bool), typeof(BooleanStateBehavior), new PropertyMetadata(ValueChanged));

        public static DependencyProperty TrueStateProperty = DependencyProperty.Register("TrueState", typeof(string), typeof(BooleanStateBehavior), new PropertyMetadata(ValueChanged));

        public static DependencyProperty FalseStateProperty = DependencyProperty.Register("FalseState", typeof(string), typeof(BooleanStateBehavior), new PropertyMetadata(ValueChanged));
    }
}
