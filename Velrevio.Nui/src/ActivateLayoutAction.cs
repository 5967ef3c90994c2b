/*
 * An interactivity action that, when its trigger fires, sets ActiveLayout on the nearest enclosing
 * MorphPanel to the value of Layout, which starts that panel's animated move to the new
 * arrangement.
 */
using System.Windows.Interactivity;
using System.Windows;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui
{
    public class ActivateLayoutAction : TriggerAction<UIElement>
    {
        public string Layout
        {
            get { return (string)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register("Layout", typeof(string), typeof(ActivateLayoutAction), new FrameworkPropertyMetadata());

        protected override void Invoke(object parameter)
        {
            if (string.IsNullOrEmpty(this.Layout)) return;
            if (this.AssociatedObject == null) return;
            // The search goes upward from the element the action is attached to. When Layout is
            // empty, or no MorphPanel ancestor exists, the action does nothing.
            MorphPanel panel = DependencyObjectExtensions.TryFindParent<MorphPanel>(this.AssociatedObject, "");
            if (panel == null) return;
            if (panel != null) panel.ActiveLayout = this.Layout;

        }
    }
}
