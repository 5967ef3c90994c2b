/*
 * Root of the workflow model: title, date header text and its sections.
 */
using System.Collections.Generic;

namespace Velrevio.ImportExport.ViewModels
{
  public class WorkflowVM
  {
    public string Title { get; set; }
    public string DateHeader { get; set; }
    public List<WorkflowSectionVM> Sections { get; set; }
  }
}
