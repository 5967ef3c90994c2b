/*
 * Declares a place tasks can be exported to or imported from, and tracked activities exported to;
 * each call reports an IOActionResult.
 */
using System.Collections.Generic;
using Velrevio.ImportExport.ViewModels;
using Microsoft.Practices.Unity;

namespace Velrevio.ImportExport
{
    public interface IIOSource
    {
        IOActionResult ExportTo(string targetPath, IEnumerable<SerializableTask> tasks);
        IOActionResult ImportFrom(IUnityContainer container, string targetPath);
        IOActionResult ExportTrackedActivities(string targetPath, IEnumerable<ExportableActivity> activities);
    }
}
