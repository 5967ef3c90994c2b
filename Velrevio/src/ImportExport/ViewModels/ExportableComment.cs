/*
 * Holds one comment for export: author name, text and timestamp.
 */
using System;

namespace Velrevio.ImportExport.ViewModels
{
  public class ExportableComment
  {
    public DateTime TimeStamp { get; set; }
    public string UserFullName { get; set; }
    public string Text { get; set; }
  }
}
