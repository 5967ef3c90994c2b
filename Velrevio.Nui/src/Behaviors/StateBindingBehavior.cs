/*
 * Drives an element's visual state from an enum value. The name of the current Source member is
 * the state that VisualStateManager.GoToElementState moves to, with transitions. While the element
 * is loaded, changes to Source apply at once; otherwise they wait for the Loaded handler, which
 * also looks up the matching state group.
 */
namespace Velrevio.Nui.Behaviors {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using Velrevio.Nui;
    using Velrevio.Nui.Behaviors;

    public class StateBindingBehavior : Behavior<FrameworkElement> {
        private VisualStateGroup attachedGroup = null;

        public static DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Enum), typeof(StateBindingBehavior),
          new PropertyMetadata(new PropertyChangedCallback(ValueChanged)));

        public Enum Source {
            get { return (Enum)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            StateBindingBehavior behavior = d as StateBindingBehavior;
            // While the element is not loaded, a change only updates Source. The state is applied
            // in the Loaded handler.
            if (behavior.AssociatedObject != null && behavior.AssociatedObject.IsLoaded) {
                behavior.ApplyState();
            }
        }

        protected override void OnAttached() {
            base.OnAttached();
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            // The subscription is removed only when a group was found.
            if (attachedGroup != null) attachedGroup.CurrentStateChanged -= this.attachedGroup_CurrentStateChanged;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e) {
            // Runs on every load, so a change made while the element was unloaded is shown; the
            // group is looked up until one is found.
            if (attachedGroup == null) AttachStateChanged();
            ApplyState();
        }

        private void ApplyState() {
            if (Source == null) return;
            // The member name must match a VisualState name; Source set to Mode.Edit moves the
            // element to a state named "Edit".
            string name = Enum.GetName(Source.GetType(), Source);
            VisualStateManager.GoToElementState(this.AssociatedObject, name, true);
        }

        private void AttachStateChanged() {
            // The enum type is needed to know which state names to look for, so the first load
            // with Source unset throws.
            if (Source == null) throw new InvalidOperationException("No valid Source specified");

            var names = Enum.GetNames(Source.GetType());

            // Chooses the first group on the element that holds any state named after a member of
            // the enum. With no match, attachedGroup stays null and the search repeats on the next
            // load.
            attachedGroup =
                    (from g in VisualStateManager.GetVisualStateGroups(AssociatedObject).Cast<VisualStateGroup>()
                     from s in g.States.Cast<VisualState>()
                     where names.Contains(s.Name)
                     select g).FirstOrDefault();

            if (attachedGroup != null) attachedGroup.CurrentStateChanged += this.attachedGroup_CurrentStateChanged;
        }

        private void attachedGroup_CurrentStateChanged(object sender, VisualStateChangedEventArgs e) {
            if (Source != null) {
            }
        }
    }
}
