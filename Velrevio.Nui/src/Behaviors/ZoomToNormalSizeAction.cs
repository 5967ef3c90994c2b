/*
 * Resets the target ZoomScrollViewer's Zoom to 1 and flips its ZoomToNormalSize flag, so every
 * invocation changes that flag's value. Targets of any other type are ignored.
 */
namespace Velrevio.Nui.Behaviors {
    using System.Windows;
    using System.Windows.Interactivity;

    public class ZoomToNormalSizeAction : TargetedTriggerAction<DependencyObject> {
        protected override void OnAttached() {
            base.OnAttached();
        }

        protected override void OnDetaching() {
            base.OnDetaching();
        }

        protected override void Invoke(object parameter) {
            var zoomScrollViewer = this.Target as ZoomScrollViewer;
            if (zoomScrollViewer == null) return;

            zoomScrollViewer.Zoom = 1;
            zoomScrollViewer.ZoomToNormalSize = !zoomScrollViewer.ZoomToNormalSize;

        }

        protected override void OnTargetChanged(DependencyObject oldTarget, DependencyObject newTarget) {
            base.OnTargetChanged(oldTarget, newTarget);
        }
    }
}
