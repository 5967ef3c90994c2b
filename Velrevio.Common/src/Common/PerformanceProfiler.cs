/*
 * Prints timings to the console measured from a start time set by StartProfiling. TimeStamp does
 * not move that time, so each printed value counts from the start. DateTime.MinValue marks the
 * unstarted state, in which TimeStamp throws.
 */
using System;

namespace Velrevio.Common
{
  public static class PerformanceProfiler
  {
    public static void TimeStamp(string message)
    {
      if (_lastTimeStamp.Equals(DateTime.MinValue))
      {
        throw new InvalidOperationException("Profiler is not initialized");
      }

      Console.WriteLine(string.Format("{0}, time since last timestamp ms: {1}", message, (DateTime.Now - _lastTimeStamp).TotalMilliseconds));
    }

    public static void StartProfiling()
    {
      StartProfiling(false);

    }

    public static void StartProfiling(bool clearConsole)
    {
      if (clearConsole)
        ClearConsole();

      _lastTimeStamp = DateTime.Now;
    }

    public static void StopProfiling()
    {
      _lastTimeStamp = DateTime.MinValue;
    }

    public static void ClearConsole()
    {
      Console.WriteLine("CLEARED--------------------------------");
    }

    private static DateTime _lastTimeStamp = DateTime.MinValue;
  }
}
