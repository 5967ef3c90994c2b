/*
 * Starts a drag and drop of a bound data object once the base behaviour has detected a drag
 * gesture on the attached element. StartDragDrop builds a DragCursor from the Data, the drag
 * source, the cursor style, a fresh ContentControl container and the content and template to show.
 * It then hands the cursor, the pressed devices and the offset to NuiDragDrop.BeginDragDrop. The
 * shown content and template fall back to those of the element when it is a ContentControl.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velrevio.Nui.Behaviors
{
    public class DragBehavior: DragBehaviorBase
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(DragBehavior), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(DragBehavior), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty CursorStyleProperty = DependencyProperty.Register("CursorStyle", typeof(Style), typeof(DragBehavior), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(DragBehavior), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ApplyDragCancelAnimationProperty = DependencyProperty.Register("ApplyDragCancelAnimation", typeof(bool), typeof(DragBehaviorBase), new FrameworkPropertyMetadata(true));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public Style CursorStyle
        {
            get { return (Style)GetValue(CursorStyleProperty); }
            set { SetValue(CursorStyleProperty, value); }
        }

        public bool ApplyDragCancelAnimation
        {
            get { return (bool)GetValue(ApplyDragCancelAnimationProperty); }
            set { SetValue(ApplyDragCancelAnimationProperty, value); }
        }

        /// <summary>
        /// Overridable so a subclass can report another element as the cursor's DragSource; the
        /// drop itself is still begun from AssociatedObject.
        /// </summary>
        protected virtual FrameworkElement GetSource()
        {
            return AssociatedObject;
        }

        private object GetData()
        {
            return Data;
        }

        /// <summary>
        /// Fallback order is an explicit Content, then a ContentControl element's own Content, then
        /// Data, so a plain element with only Data set shows the data object itself.
        /// </summary>
        private object GetContent()
        {
            if (Content != null)
                return Content;

            if (AssociatedObject is ContentControl)
                return (AssociatedObject as ContentControl).Content;

            return GetData();
        }

        /// <summary>
        /// Same order as GetContent but with no Data step, so the result is null when neither an
        /// explicit template nor a ContentControl template exists.
        /// </summary>
        private DataTemplate GetContentTemplate()
        {
            if (ContentTemplate != null)
                return ContentTemplate;

            if (AssociatedObject is ContentControl)
                return (AssociatedObject as ContentControl).ContentTemplate;

            return null;
        }

        /// <summary>
        /// A new container is created for each drag, so no two cursors share one.
        /// </summary>
        private ContentControl GetItemContainer()
        {
            return new ContentControl();
        }

        private Style GetItemContainerStyle()
        {
            return null;
        }

        private Style GetCursorStyle()
        {
            if (CursorStyle != null)
                return CursorStyle;

            return null;
        }

        /// <summary>
        /// Always reports success, so the base class never detaches a device because of this call;
        /// it has already released all tracked devices before calling.
        /// </summary>
        protected override bool StartDragDrop(List<InputDevice> devices, Vector offset)
        {
            var cursor = new DragCursor
            {
                Data = GetData(),
                DragSource = GetSource(),
                Style = GetCursorStyle(),
                ItemContainer = GetItemContainer(),
                ItemContainerStyle = GetItemContainerStyle(),
                ItemContent = GetContent(),
                ItemTemplate = GetContentTemplate()
            };

            NuiDragDrop.BeginDragDrop(cursor, AssociatedObject, devices, offset);

            return true;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
