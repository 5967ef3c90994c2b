/*
 * Supplies the window for the base class's dialog flow. It creates an instance of the configured
 * ChildWindowType and gives it the interaction context as its DataContext. The base class then
 * sets the owner, shows the window and runs the callback when it closes.
 */
namespace Velrevio.Nui.Behaviors {
    using System;
    using System.Windows;

    public class PopupChildWindowAction : PopupChildWindowActionBase {
        public static readonly DependencyProperty ChildWindowTypeProperty =
            DependencyProperty.Register("ChildWindowType", typeof(Type), typeof(PopupChildWindowAction),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(PopupChildWindowAction),
            new PropertyMetadata(null));

        public Type ChildWindowType {
            get { return (Type)this.GetValue(ChildWindowTypeProperty); }
            set { this.SetValue(ChildWindowTypeProperty, value); }
        }

        public DataTemplate ContentTemplate {
            get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
            set { this.SetValue(ContentTemplateProperty, value); }
        }

        protected override Window GetChildWindow(object context) {
            // Activator.CreateInstance needs ChildWindowType to have a public parameterless
            // constructor.
            Window window = Activator.CreateInstance(this.ChildWindowType) as Window;
            window.DataContext = context;
            return window;
        }
    }
}
