/*
 * Carries one activity record for export as flat fields: task, parent task, user, row and category
 * names, text date, tracked seconds, estimate, complexity.
 */
namespace Velrevio.ImportExport.ViewModels
{
  public class ExportableActivity
  {
    public string ParentTaskName { get; set; }
    public string TaskName { get; set; }
    public string Username { get; set; }
    public string Date { get; set; }
    public string RowName { get; set; }
    public string CategoryName { get; set; }
    public string ParentCategoryName { get; set; }
    public int TrackedSeconds { get; set; }
    public double Estimation { get; set; }
    public double Complexity { get; set; }
  }
}
