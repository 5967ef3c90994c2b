/*
 * Scrolls a ScrollViewer automatically while drag cursors hover near its edges. Preview
 * query-target and drag-over events register each non-simulated cursor, and hook its
 * manipulation-completed event so the cursor is dropped when its drag ends. While at least one
 * cursor is tracked, a per-frame CompositionTarget.Rendering handler runs PerformCalculations.
 * That method turns each cursor's depth into an edge band into a scroll amount, scaled by the time
 * since the previous frame. A cursor must stay in a band for ScrollStartDelay before it scrolls,
 * and after any scroll every tracked cursor gets a manipulation-delta event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class DragScrollBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// Width of the edge band, in the viewer's own units, inside which a cursor requests
        /// scrolling; 128 by default.
        /// </summary>
        public static readonly DependencyProperty ScrollMarginProperty =
            DependencyProperty.Register(
                "ScrollMargin",
                typeof(double),
                typeof(DragScrollBehavior),
                new FrameworkPropertyMetadata(128.0));

        /// <summary>
        /// Scroll speed in units per second for a cursor right at the viewer's edge, falling
        /// linearly to zero at the inner side of the band.
        /// </summary>
        public static readonly DependencyProperty ScrollSpeedProperty =
            DependencyProperty.Register(
                "ScrollSpeed",
                typeof(double),
                typeof(DragScrollBehavior),
                new FrameworkPropertyMetadata(1000.0));

        /// <summary>
        /// Time a cursor must stay in a band before it scrolls, and also the grace time after an
        /// activated cursor leaves before its activation is dropped.
        /// </summary>
        public static readonly DependencyProperty ScrollStartDelayProperty =
            DependencyProperty.Register(
                "ScrollStartDelay",
                typeof(TimeSpan),
                typeof(DragScrollBehavior),
                new FrameworkPropertyMetadata(TimeSpan.FromSeconds(1.0)));

        /// <summary>
        /// Setting this true stops a running frame loop on its next frame, and DisableCalculations
        /// then resets it to false.
        /// </summary>
        public static readonly DependencyProperty DisableAnimationProperty =
            DependencyProperty.Register(
                "DisableAnimation",
                typeof(bool),
                typeof(DragScrollBehavior),
                new FrameworkPropertyMetadata(false));

        public double ScrollMargin
        {
            get { return (double)GetValue(ScrollMarginProperty); }
            set { SetValue(ScrollMarginProperty, value); }
        }

        public double ScrollSpeed
        {
            get { return (double)GetValue(ScrollSpeedProperty); }
            set { SetValue(ScrollSpeedProperty, value); }
        }

        public TimeSpan ScrollStartDelay
        {
            get { return (TimeSpan)GetValue(ScrollStartDelayProperty); }
            set { SetValue(ScrollStartDelayProperty, value); }
        }
        public bool DisableAnimation
        {
            get { return (bool)GetValue(DisableAnimationProperty); }
            set { SetValue(DisableAnimationProperty, value); }
        }

        /// <summary>
        /// Non-simulated cursors seen by the preview handlers and not yet completed; the frame loop
        /// is hooked while this list is non-empty.
        /// </summary>
        List<DragCursor> cursorsInside = new List<DragCursor>();
        /// <summary>
        /// For each cursor that entered a band, the moment its scrolling may start; a cursor
        /// scrolls only once this time has passed.
        /// </summary>
        Dictionary<DragCursor, DateTime> cursorActivateTime =
            new Dictionary<DragCursor, DateTime>();
        /// <summary>
        /// For an activated cursor that left every band, the moment its activation is discarded
        /// unless it returns first.
        /// </summary>
        Dictionary<DragCursor, DateTime> cursorDeactivateTime =
            new Dictionary<DragCursor, DateTime>();
        /// <summary>
        /// Time of the previous frame, so scroll distance depends on elapsed time rather than on
        /// frame rate.
        /// </summary>
        DateTime lastUpdate;

        protected override void OnAttached()
        {
            base.OnAttached();

            NuiDragDrop.AddPreviewQueryTargetHandler(
                AssociatedObject,
                OnQuery);
            NuiDragDrop.AddPreviewDragOverHandler(
                AssociatedObject,
                OnDragOver);
            NuiDragDrop.SetAllowDrop(AssociatedObject, true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            NuiDragDrop.RemovePreviewQueryTargetHandler(
                AssociatedObject,
                OnQuery);
            NuiDragDrop.RemovePreviewDragOverHandler(
                AssociatedObject,
                OnDragOver);
            NuiDragDrop.SetAllowDrop(AssociatedObject, false);
            // Unhooks cursor handlers and the frame loop so nothing keeps calling into a detached
            // behavior.
            StopTracking();
        }

        void StopTracking()
        {
            // Each cursor's handler is removed before the list is cleared, since afterwards
            // nothing would reference those cursors.
            foreach (DragCursor cursor in cursorsInside)
                cursor.RemoveHandler(
                    ScatterViewItem.ScatterManipulationCompletedEvent,
                    new ScatterManipulationCompletedEventHandler(CursorManipulationCompleted));
            cursorsInside.Clear();
            cursorActivateTime.Clear();
            cursorDeactivateTime.Clear();
            DisableCalculations();
        }

        void OnQuery(object sender, NuiQueryTargetEventArgs2 args)
        {
            // Cursors carrying a simulated-cursor key are ignored, so they never start the frame
            // loop or scroll the viewer.
            if (args.Cursor.SimulatedCursorKey != null) return;

            if (!cursorsInside.Contains(args.Cursor))
            {
                // The loop is hooked only on the change from zero tracked cursors, so the
                // Rendering handler is added once per tracking session.
                if (cursorsInside.Count == 0) EnableCalculations();
                cursorsInside.Add(args.Cursor);
                // The final true subscribes even when the completion event was already marked
                // handled, so the cursor is still removed from tracking.
                args.Cursor.AddHandler(
                    ScatterViewItem.ScatterManipulationCompletedEvent,
                    new ScatterManipulationCompletedEventHandler(CursorManipulationCompleted),
                    true);
            }
        }
        /// <summary>
        /// Same registration as OnQuery, for cursors first seen in a drag-over event rather than a
        /// target query.
        /// </summary>
        void OnDragOver(object sender, NuiDragOverEventArgs2 args)
        {
            if (args.Cursor.SimulatedCursorKey != null) return;

            if (!cursorsInside.Contains(args.Cursor))
            {
                if (cursorsInside.Count == 0) EnableCalculations();
                cursorsInside.Add(args.Cursor);
                args.Cursor.AddHandler(
                    ScatterViewItem.ScatterManipulationCompletedEvent,
                    new ScatterManipulationCompletedEventHandler(CursorManipulationCompleted),
                    true);
            }
        }

        void CursorManipulationCompleted(object sender, RoutedEventArgs args)
        {
            DragCursor cursor = sender as DragCursor;
            // Dropping the cursor also deletes its timestamps, so a later drag by the same cursor
            // starts with a fresh delay.
            if (cursorsInside.Contains(cursor))
            {
                cursorsInside.Remove(cursor);
                if (cursorActivateTime.ContainsKey(cursor))
                    cursorActivateTime.Remove(cursor);
                if (cursorDeactivateTime.ContainsKey(cursor))
                    cursorDeactivateTime.Remove(cursor);
            }
            // The handler is removed even if the cursor was no longer tracked, so each
            // registration handles at most one completion.
            cursor.RemoveHandler(
                ScatterViewItem.ScatterManipulationCompletedEvent,
                new ScatterManipulationCompletedEventHandler(CursorManipulationCompleted));
            // The last tracked cursor finishing unhooks the frame loop.
            if (cursorsInside.Count == 0) DisableCalculations();
        }

        void EnableCalculations()
        {
            // Resetting the clock makes the first frame measure elapsed time from the start of
            // tracking, not from an earlier session.
            lastUpdate = DateTime.Now;
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (DisableAnimation)
                DisableCalculations();
            else
                PerformCalculations();
        }

        void DisableCalculations()
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            // Only the frame handler is unhooked here; tracked cursors and their timestamps stay
            // in place.
            DisableAnimation = false;
        }

        void PerformCalculations()
        {
            if (AssociatedObject.IsLoaded)
            {
                // The hit area starts at the viewer's top-left corner and is widened by 10 units
                // to the right and bottom, so points just past those two edges still count;
                // cursors outside it are skipped and their timestamps left unchanged.
                Rect rect = new Rect(AssociatedObject.RenderSize);

                rect.Width += 10;
                rect.Height += 10;

                DateTime now = DateTime.Now;
                // Elapsed seconds since the previous frame; every scroll amount below is
                // multiplied by it.
                double seconds = (now - lastUpdate).TotalSeconds;
                lastUpdate = now;

                double verticalScroll = 0.0;
                double horizontalScroll = 0.0;

                foreach (DragCursor cursor in cursorsInside)
                {
                    // scrollRequested records that the cursor is in a band, doScroll that its
                    // delay has passed; being in a band keeps the delay running even on frames
                    // where nothing scrolls yet.
                    bool scrollRequested = false;

                    bool doScroll = false;
                    if (cursorActivateTime.ContainsKey(cursor))
                        doScroll = cursorActivateTime[cursor] <= DateTime.Now;

                    Point pt = cursor.GetCenter(AssociatedObject);

                    if (rect.Contains(pt))
                    {
                        if (pt.Y < ScrollMargin)
                        {
                            if (doScroll)
                            {
                                // The factor runs from 0 at the band's inner side to 1 at the
                                // edge. With margin 128, speed 1000, pt.Y 32 and a 0.016 s frame,
                                // the factor is (128 - 32) / 128 = 0.75, and the offset moves up
                                // by 1000 * 0.75 * 0.016 = 12.
                                double factor = (ScrollMargin - pt.Y) / ScrollMargin;

                                verticalScroll -= ScrollSpeed * factor * seconds;
                            }
                            scrollRequested = true;
                        }
                        else if (pt.Y > AssociatedObject.RenderSize.Height - ScrollMargin)
                        {
                            if (doScroll)
                            {
                                // Mirror of the top case, measured from the bottom band's inner
                                // side and giving a downward amount; as an else branch, a point
                                // lying in both bands of a short viewer counts only for the top.
                                double factor = (pt.Y - (AssociatedObject.RenderSize.Height -
                                                        ScrollMargin)) / ScrollMargin;

                                verticalScroll += ScrollSpeed * factor * seconds;
                            }
                            scrollRequested = true;
                        }

                        // Horizontal bands are tested independently of the vertical ones, so a
                        // cursor in a corner scrolls on both axes.
                        if (pt.X < ScrollMargin)
                        {
                            if (doScroll)
                            {
                                double factor = (ScrollMargin - pt.X) / ScrollMargin;

                                horizontalScroll -= ScrollSpeed * factor * seconds;
                            }
                            scrollRequested = true;
                        }
                        else if (pt.X > AssociatedObject.RenderSize.Width - ScrollMargin)
                        {
                            if (doScroll)
                            {
                                double factor = (pt.X - (AssociatedObject.RenderSize.Width -
                                                        ScrollMargin)) / ScrollMargin;

                                horizontalScroll += ScrollSpeed * factor * seconds;
                            }
                            scrollRequested = true;
                        }

                        if (scrollRequested)
                        {
                            if (cursorDeactivateTime.ContainsKey(cursor))
                                cursorDeactivateTime.Remove(cursor);
                            // The start time is set only on first entry; staying in the band keeps
                            // the original time, so the delay is not restarted each frame.
                            if (!cursorActivateTime.ContainsKey(cursor))
                                cursorActivateTime[cursor] = DateTime.Now + ScrollStartDelay;
                        }
                        else
                        {
                            // Outside every band, an activated cursor gets a grace deadline and
                            // loses its activation only after that deadline passes. A cursor whose
                            // delay never ran out loses its start time at once, so re-entering
                            // waits the full delay again.
                            if (doScroll)
                            {
                                if (cursorDeactivateTime.ContainsKey(cursor))
                                {
                                    // Returning to a band before this deadline removes the
                                    // deadline and keeps the old start time, so scrolling resumes
                                    // with no new delay.
                                    if (cursorDeactivateTime[cursor] <= DateTime.Now)
                                    {
                                        cursorDeactivateTime.Remove(cursor);
                                        cursorActivateTime.Remove(cursor);
                                    }
                                }
                                else
                                    cursorDeactivateTime[cursor] = DateTime.Now + ScrollStartDelay;
                            }
                            else
                            {
                                if (cursorActivateTime.ContainsKey(cursor))
                                    cursorActivateTime.Remove(cursor);
                            }
                        }
                    }
                }

                bool scrollPerformed = false;
                
                // Offsets are applied once per frame, using the summed amounts from all cursors.
                if (verticalScroll != 0)
                {
                    scrollPerformed = true;
                    double offset = AssociatedObject.VerticalOffset + verticalScroll;
                    AssociatedObject.ScrollToVerticalOffset(offset);
                }
                if (horizontalScroll != 0)
                {
                    scrollPerformed = true;
                    double offset = AssociatedObject.HorizontalOffset + horizontalScroll;
                    AssociatedObject.ScrollToHorizontalOffset(offset);
                }

                if (scrollPerformed)
                {
                    // A copy of the list is walked so handlers run by the raised events can change
                    // cursorsInside without breaking this enumeration; each cursor gets the delta
                    // event after the content moved under it.
                    foreach (DragCursor cursor in cursorsInside.ToList())
                        cursor.RaiseScatterManipulationDelta();
                }
            }
            else
            {
                // An unloaded viewer drops all tracking and unhooks the render loop.
                StopTracking();
            }
        }
    }
}
