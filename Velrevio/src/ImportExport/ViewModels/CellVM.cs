using System.Collections.Generic;
using System.Windows.Input;

namespace Velrevio.ImportExport.ViewModels
{
  /// <summary>
  /// One cell of the workflow matrix: the tasks moved from one column into another.
  /// </summary>
  public class CellVM
  {
    public List<TaskVM> Tasks { get; set; }
    public int Count
    {
      get { return Tasks == null ? 0 : Tasks.Count; }
    }
    public bool HasTasks
    {
      get { return Count > 0; }
    }
    public bool IsBlank { get; set; }
    public bool IsNegative { get; set; }
    public bool IsForSubtasks { get; set; }
    public ICommand ShowTaskListCommand { get; set; }
  }
}
