/*
 * Declares FeedbackReport, a plain set of settable properties describing an error report and the
 * user's feedback on it. It also declares VelrevioCommands, which holds four static routed UI
 * commands: TakeTask, UnassignTask, CompleteTask and UncompleteTask.
 */
using System;
using System.Windows.Input;

namespace Velrevio.Common
{
  public class FeedbackReport
  {
    public DateTime ReportDate { get; set; }
    public string ExceptionTitle { get; set; }
    public string UserEmail { get; set; }
    public string AppVersion { get; set; }
    public string MachineName { get; set; }
    public string ExceptionText { get; set; }
    public string ExceptionType { get; set; }
    public string UserFeedbackText { get; set; }
    public string DumpFileUrl { get; set; }
  }

  public class VelrevioCommands
  {
    /// <summary>
    /// Each command is created once, with its name as both text and name; command bindings match by
    /// instance, so sources and handlers must refer to these same fields.
    /// </summary>
    public static RoutedUICommand TakeTask = new RoutedUICommand("TakeTask", "TakeTask", typeof(VelrevioCommands));

    public static RoutedUICommand UnassignTask = new RoutedUICommand("UnassignTask", "UnassignTask", typeof(VelrevioCommands));

    public static RoutedUICommand CompleteTask = new RoutedUICommand("CompleteTask", "CompleteTask", typeof(VelrevioCommands));

    public static RoutedUICommand UncompleteTask = new RoutedUICommand("UncompleteTask", "UncompleteTask", typeof(VelrevioCommands));

  }

}
