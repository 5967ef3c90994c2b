/*
 * Turns the WPF per-frame CompositionTarget.Rendering event into one static AnimationTick event,
 * which MorphPanel and MultiViewPanel subscribe to for advancing their transitions.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Velrevio.Nui
{
    public class BackgroundAnimation
    {
        /// <summary>
        /// Runs on first use of the class, so the Rendering hook is installed once for the whole
        /// process.
        /// </summary>
        static BackgroundAnimation()
        {
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        private static readonly WeakEventManager<EventArgs> _weakTickEventManager = new WeakEventManager<EventArgs>();

        /// <summary>
        /// Forwards each rendered frame to the registered handlers, with a null sender and empty
        /// args.
        /// </summary>
        private static void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            _weakTickEventManager.RaiseEvent(null, EventArgs.Empty);
        }

        public static event EventHandler AnimationTick
        {
            add { _weakTickEventManager.AddHandler(value); }
            remove { _weakTickEventManager.RemoveHandler(value); }
        }


    }
}
