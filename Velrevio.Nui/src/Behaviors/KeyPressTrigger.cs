/*
 * Trigger that fires its actions when a chosen key, Escape by default, goes down on the associated
 * element; the KeyDown handler is added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors {
	public class KeyPressTrigger : TriggerBase<FrameworkElement> {
		public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(Key), typeof(KeyPressTrigger), new FrameworkPropertyMetadata(Key.Escape));
		public Key Key {
			get { return (Key)GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}
		protected override void OnAttached() {
			base.OnAttached();
			base.AssociatedObject.KeyDown += OnKeyDown;
		}
		void OnKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key) {
				base.InvokeActions(null);
				// Marking the event handled stops the matched key from bubbling on to ancestor
				// elements.
				e.Handled = true;
			}
		}
		protected override void OnDetaching() {
			base.OnDetaching();
			base.AssociatedObject.KeyDown -= OnKeyDown;
		}
	}
}
