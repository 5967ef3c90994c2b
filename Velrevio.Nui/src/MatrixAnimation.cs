/*
 * Produces the frames of a Matrix animation. On each tick the animation clock passes the
 * property's current matrix and the progress to GetCurrentValueCore, which moves each of the six
 * elements toward To by that fraction. CreateInstanceCore returns a fresh instance when the
 * Freezable is copied.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Velrevio.Nui
{
    /// <summary>Animates a Matrix from its current value to To, blending each element linearly.</summary>
    public class MatrixAnimation : MatrixAnimationBase
    {
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(Matrix), typeof(MatrixAnimation));

        public MatrixAnimation()
        {
        }

        public MatrixAnimation(Matrix to, Duration duration)
        {
            To = to;
            Duration = duration;
        }

        public Matrix To
        {
            get { return (Matrix)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        protected override Matrix GetCurrentValueCore(Matrix defaultOriginValue, Matrix defaultDestinationValue, AnimationClock animationClock)
        {
            // A null progress counts as 0, which returns the starting matrix unchanged. Example:
            // OffsetX from 10 to 30 at t 0.25 gives 10 + 20 × 0.25 = 15. Because each element is
            // blended on its own, a halfway blend of two rotations is not itself a rotation.
            double t = animationClock.CurrentProgress ?? 0;
            Matrix from = defaultOriginValue, to = To;
            return new Matrix(from.M11 + (to.M11 - from.M11) * t, from.M12 + (to.M12 - from.M12) * t,
                from.M21 + (to.M21 - from.M21) * t, from.M22 + (to.M22 - from.M22) * t,
                from.OffsetX + (to.OffsetX - from.OffsetX) * t, from.OffsetY + (to.OffsetY - from.OffsetY) * t);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new MatrixAnimation();
        }
    }
}
