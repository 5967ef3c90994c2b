/*
 * Time-of-day editor whose Value is split into Hours, Minutes and Seconds properties that the
 * markup binds to. Changing Value writes its parts into those three, and changing any part
 * rebuilds Value and pushes it to a bound source; arrow keys on the named grids step the parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Velrevio.CommonResources.Controls
{
    /// <summary>
    /// Interaction logic for TimeControl.xaml
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// The default comes from DateTime.Now.TimeOfDay evaluated once when the class's static
        /// fields initialize, so every instance without an explicit value starts at that same time.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimeControl), 
            new UIPropertyMetadata(DateTime.Now.TimeOfDay, OnValueChanged));

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TimeControl tc = obj as TimeControl;
            // Uses the TimeSpan components, so a value of 1 day 2:03:04 gives Hours 2; each
            // assignment that changes a part triggers OnTimeChanged.
            tc.Seconds = ((TimeSpan)e.NewValue).Seconds;
            tc.Minutes = ((TimeSpan)e.NewValue).Minutes;
            tc.Hours = ((TimeSpan)e.NewValue).Hours;
        }
        public TimeControl()
        {
            InitializeComponent();
        }
        public TimeSpan Value { get { return (TimeSpan)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        #region increment and decrement handlers
        public static readonly DependencyProperty HoursProperty =
            DependencyProperty.Register("Hours", typeof(Int32), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeChanged));
        public static readonly DependencyProperty MinutesProperty =
            DependencyProperty.Register("Minutes", typeof(Int32), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeChanged));
        public static readonly DependencyProperty SecondsProperty =
            DependencyProperty.Register("Seconds", typeof(Int32), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeChanged));
        public int Hours
        {
            get { return (int)GetValue(HoursProperty); }
            set { SetValue(HoursProperty, value); }
        }
        
        public int Minutes
        {
            get { return (int)GetValue(MinutesProperty); }
            set { SetValue(MinutesProperty, value); }
        }

        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }
        private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TimeControl tc = obj as TimeControl;
            // The TimeSpan constructor carries overflow, so 1 hour and 60 minutes becomes 2:00:00,
            // which OnValueChanged then splits back into normalized parts.
            tc.Value = new TimeSpan(tc.Hours, tc.Minutes, tc.Seconds);
            // Pushes the new Value to the binding source immediately rather than waiting for the
            // binding's own update trigger.
            var binding = tc.GetBindingExpression(TimeControl.ValueProperty);
            if (binding != null)
            {
                binding.UpdateSource();
            }
        }
        #endregion
        #region key handler
        /// <summary>
        /// Matches the sender grid's Name, so the markup names min, hour and sec must stay in sync
        /// with these cases; Up adds one, Down subtracts one, other keys do nothing.
        /// </summary>
        private void Down(object sender, KeyEventArgs args)
        {
            switch(((Grid)sender).Name)
            {
                case "min":
                    if (args.Key == Key.Up) Minutes++;
                    if (args.Key == Key.Down) Minutes--;
                    break;
                case "hour":
                    if (args.Key == Key.Up) Hours++;
                    if (args.Key == Key.Down) Hours--;
                    break;
                case "sec":
                    if (args.Key == Key.Up) Seconds++;
                    if (args.Key == Key.Down) Seconds--;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
