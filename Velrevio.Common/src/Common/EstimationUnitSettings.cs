/*
 * Holds four global switches for showing hours and complexity on stories and on tasks, set from
 * EstimateUnitsFlags by ChangeEstimationSettings. Each switch starts false, and that method only
 * ever sets switches to true, so a flag missing from a later call leaves the earlier value in
 * place.
 */
using System.Windows;

namespace Velrevio.Common
{
  public static class EstimationUnitSettings
  {
    public static bool StoryShowHours = false;
    public static bool StoryShowComplexity = false;
    public static bool TaskShowHours = false;
    public static bool TaskShowComplexity = false;

    public static void ChangeEstimationSettings(EstimateUnitsFlags estimationUnitsFlags)
    {
      if ((estimationUnitsFlags & EstimateUnitsFlags.StoryComplexity) == EstimateUnitsFlags.StoryComplexity)
      {
        StoryShowComplexity = true;
      }
      if ((estimationUnitsFlags & EstimateUnitsFlags.StoryHours) == EstimateUnitsFlags.StoryHours)
      {
        StoryShowHours = true;
      }
      if ((estimationUnitsFlags & EstimateUnitsFlags.TaskComplexity) == EstimateUnitsFlags.TaskComplexity)
      {
        TaskShowComplexity = true;
      }
      if ((estimationUnitsFlags & EstimateUnitsFlags.TaskHours) == EstimateUnitsFlags.TaskHours)
      {
        TaskShowHours = true;
      }
    }
  }
}
