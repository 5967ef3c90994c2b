using System;

namespace Velrevio.Reports.BurnDownChart.Models
{
    public class Day
    {
        private double _Value;
        public double Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    // The clamp runs after assignment, so a negative input is stored as zero
                    // rather than rejected; for example, setting -3 leaves 0, and setting -3 again
                    // while 0 is held still ends at 0.
                    if (_Value < 0) _Value = 0;
                }
            }
        }

        private double _TODOValue;
        public double TODOValue
        {
            get { return _TODOValue; }
            set
            {
                if (_TODOValue != value)
                {
                    _TODOValue = value;
                    // Same zero clamp as Value; the three state amounts follow the identical rule.
                    if (_TODOValue < 0) _TODOValue = 0;
                }
            }
        }

        private double _DOINGValue;
        public double DOINGValue
        {
            get { return _DOINGValue; }
            set
            {
                if (_DOINGValue != value)
                {
                    _DOINGValue = value;
                    if (_DOINGValue < 0) _DOINGValue = 0;
                }
            }
        }

        private double _DONEValue;
        public double DONEValue
        {
            get { return _DONEValue; }
            set
            {
                if (_DONEValue != value)
                {
                    _DONEValue = value;
                    if (_DONEValue < 0) _DONEValue = 0;
                }
            }
        }

        public int NumberInChart { get; set; }

        public DateTime Date { get; set; }

        public bool IsFakeDay { get; set; }
    }
}
