using System;
using System.Windows.Input;

namespace Velrevio.ImportExport.ViewModels
{
  /// <summary>
  /// One moved task listed in a workflow cell.
  /// </summary>
  public class TaskVM
  {
    public string Id { get; set; }
    public string Title { get; set; }
    public string Date { get; set; }
    public Guid? TaskId { get; set; }
    public ICommand ShowTaskOnBoardCommand { get; set; }
  }
}
