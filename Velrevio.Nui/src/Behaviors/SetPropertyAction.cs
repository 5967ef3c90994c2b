/*
 * When triggered, sets the chosen dependency property on the target to Value, converted through
 * the TypeConverter for the property's type. If the target is not a UIElement at that moment, the
 * call is remembered and replayed once the target changes. IsDisabled makes the action do nothing.
 */
namespace Velrevio.Nui.Behaviors {
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Interactivity;

    public class SetPropertyAction : TargetedTriggerAction<DependencyObject> {
        public static readonly DependencyProperty PropertyProperty = DependencyProperty.Register("Property", typeof(DependencyProperty), typeof(SetPropertyAction));
        public static readonly DependencyProperty IsDisabledProperty = DependencyProperty.Register("IsDisabled", typeof(bool), typeof(SetPropertyAction));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(SetPropertyAction));

        private bool invokeOnConnect = false;
        private object parameter = null;

        public DependencyProperty Property {
            get { return (DependencyProperty)GetValue(PropertyProperty); }
            set { SetValue(PropertyProperty, value); }
        }

        public bool IsDisabled {
            get { return (bool)GetValue(IsDisabledProperty); }
            set { SetValue(IsDisabledProperty, value); }
        }

        public object Value {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnAttached() {
            base.OnAttached();
        }

        protected override void OnDetaching() {
            base.OnDetaching();
        }

        protected override void Invoke(object parameter) {
            if (this.IsDisabled) return;

            if ((this.Target is UIElement)) {
                TypeConverter converter = TypeDescriptor.GetConverter(Property.PropertyType);
                // A string Value such as "Collapsed" for a Visibility property takes the first
                // branch, because the enum converter accepts strings. Values of other types fall
                // back to their ToString form, which the converter then parses.
                if (converter.CanConvertFrom(Value.GetType()))
                    Target.SetValue(Property, converter.ConvertFrom(Value));
                else
                    Target.SetValue(Property, converter.ConvertFrom(Value.ToString()));
            } else {
                // Only one pending call is kept; a second early trigger replaces the stored
                // parameter.
                this.invokeOnConnect = true;
                this.parameter = parameter;
            }
        }

        protected override void OnTargetChanged(DependencyObject oldTarget, DependencyObject newTarget) {
            base.OnTargetChanged(oldTarget, newTarget);
            // The flag is cleared before the replay, so Invoke can set it again if the new target
            // is still not a UIElement.
            if (this.invokeOnConnect) {
                this.invokeOnConnect = false;
                this.Invoke(this.parameter);
            }
        }
    }
}
