/*
 * One workflow section: a header over its list of WorkflowColumnVM columns.
 */
using System.Collections.Generic;

namespace Velrevio.ImportExport.ViewModels
{
  public class WorkflowSectionVM
  {
    public string Header { get; set; }
    public List<WorkflowColumnVM> Columns { get; set; }
  }
}
