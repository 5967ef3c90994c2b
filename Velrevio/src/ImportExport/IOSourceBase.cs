/*
 * Gives import and export sources a base class whose three operations each throw
 * NotSupportedException unless a subclass overrides them. It also adds an extension that wraps any
 * sequence of reference-type items in a FluentExporter with a chosen separator.
 */
using System;
using System.Collections.Generic;
using Velrevio.ImportExport.ViewModels;
using Microsoft.Practices.Unity;

namespace Velrevio.ImportExport
{
    public abstract class IOSourceBase: IIOSource
    {
        public virtual IOActionResult ExportTo(string targetPath, IEnumerable<SerializableTask> tasks)
        {
            throw new NotSupportedException();
        }


        public virtual IOActionResult ImportFrom(IUnityContainer container, string targetPath)
        {
            throw new NotSupportedException();
        }
        
        public virtual IOActionResult ExportTrackedActivities(string targetPath, IEnumerable<ExportableActivity> activities)
        {
            throw new NotSupportedException();
        }
    }


    public static class IEnumerableExtensions
    {
        /// <summary>
        /// The separator defaults to a comma when the caller gives none.
        /// </summary>
        public static FluentExporter<T> GetExporter<T>(this IEnumerable<T> source, string seperator = ",") where T : class
        {
            return new FluentExporter<T>(source, seperator);
        }
    }
}
