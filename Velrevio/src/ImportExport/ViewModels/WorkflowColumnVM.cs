/*
 * One workflow column: a header text and a list of CellVM values.
 */
using System.Collections.Generic;

namespace Velrevio.ImportExport.ViewModels
{
  public class WorkflowColumnVM
  {
    public string Header { get; set; }
    public List<CellVM> Values { get; set; }
  }
}
