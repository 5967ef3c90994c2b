/*
 * Places each date range in a visible window on the lowest level whose days it does not overlap,
 * so overlapping items stack on separate levels. Each level is a bool array with one slot per day
 * of the window. A slot stays taken once it is claimed. Results depend on call order, because
 * every range placed earlier on the same instance blocks its days.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Schedule
{
    internal class ScheduleLevelMatcher
    {
        private DateTime startDate;
        private List<bool[]> levels = new List<bool[]>();
        private int levelSize = 0;

        public ScheduleLevelMatcher(DateTime visibleStart, DateTime visibleEnd)
        {
            //if deadline is at the same day as start of the range, it should use one level
            levelSize = (int)(visibleEnd - visibleStart).TotalDays + 1;
            startDate = visibleStart;
        }

        public int GetItemLevel(DateTime startDate, DateTime endDate)
        {
            var startDayIndex = GetDayIndex(startDate);
            var endDayIndex = GetDayIndex(endDate);

            var currentLevel = 0;
            while (currentLevel < levels.Count)
            {
                bool fits = true;
                // Both end indices are inclusive, so even a one-day item claims a slot.
                for (int i = startDayIndex; i <= endDayIndex; i++)
                {
                    if(levels[currentLevel][i])
                    {
                        fits = false;
                        break;
                    }
                }

                if(fits)
                {
                    FillLevel(startDayIndex, endDayIndex, currentLevel);
                    return currentLevel;
                }

                currentLevel++;
            }

            //if all existing levels failed, we need a new level
            levels.Add(new bool[levelSize]);
            FillLevel(startDayIndex, endDayIndex, currentLevel);
            return currentLevel;

        }

        private void FillLevel(int startIndex, int endIndex, int level)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {   
                levels[level][i] = true;
            }
        }

        private int GetDayIndex(DateTime date)
        {
            // Subtracts one from the day difference and clamps earlier dates to 0. With a window
            // starting on the 1st, the 1st and 2nd both map to 0 and the 5th maps to 3.
            int dayIndex = ((int)(date.Date - startDate.Date).TotalDays) - 1;
            if (dayIndex < 0)
                dayIndex = 0;

            return dayIndex;
        }


    }
}
