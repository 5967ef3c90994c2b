/*
 * Writes tasks to an XML file and reads them back. ExportTo builds a Tasks root with one Task
 * element per task. TaskToXML stores scalar fields as attributes and text fields as child
 * elements, and nests subtasks under ChildTasks recursively. ImportFrom loads the file, and
 * XMLToTask reverses the mapping, using defaults for missing parts. Both return an IOActionResult
 * holding either the exception that stopped the work or, on import, the tasks read.
 */
namespace Velrevio.ImportExport.IOSources
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Microsoft.Practices.Unity;
    using Microsoft.Win32;
    using System.Xml.Linq;
    using Velrevio.Model;
    using Velrevio.Common;

    public class XMLSource : IOSourceBase
    {
        /// <summary>
        /// Export and import share these names, so renaming one makes files written with the old
        /// name no longer match on import.
        /// </summary>
        private const string XML_ROOT = "Tasks";
        private const string XML_TASK = "Task";
        private const string XML_TITLE = "Name";
        private const string XML_ASSIGNEE = "Assignee";
        private const string XML_CATEGORY = "Category";
        private const string XML_ALERT = "Alert";
        private const string XML_REFERENCE_ARCHIVED = "IsReferenceArchived";
        private const string XML_COLOR = "Color";
        private const string XML_COLUMNNAME = "ColumnName";
        private const string XML_COMPLEXITY = "Complexity";
        private const string XML_DESCRIPTION = "Description";
        private const string XML_ESTIMATE = "Estimate";
        private const string XML_ROWNAME = "RowName";
        private const string XML_CHILDS = "ChildTasks";
        private const string XML_CHILDTASK = "ChildTask";
        private const string XML_TIME = "TrackedTime";
        private const string XML_DUEDATE = "DueDate";
        private const string XML_COMPLETED = "IsCompleted";
        private const string XML_START = "StartDate";
        private const string XML_END = "EndDate";

        public override IOActionResult ExportTo(string targetPath, IEnumerable<SerializableTask> tasks)
        {
            try
            {
                XElement root = new XElement(XML_ROOT);
                foreach (SerializableTask task in tasks)
                    root.Add(TaskToXML(task));

                // Save runs only after every task has been converted, so a failure while building
                // leaves no file written; it creates the file or overwrites it.
                root.Save(targetPath);

                // A null exception marks success.
                return new IOActionResult(null);
            }
            catch (Exception e)
            {
                return new IOActionResult(e);
            }
        }

        private XElement TaskToXML(SerializableTask task)
        {
            // Tracked time is stored as total seconds, e.g. 1:30:00 becomes 5400. Dates use
            // DateTime.ToString with the current culture, or an empty string when unset. A null
            // Assignee or Category makes XAttribute throw, which ExportTo turns into a failed
            // result.
            XElement result = new XElement(XML_TASK,
                new XAttribute(XML_ASSIGNEE, task.Assignee),
                new XAttribute(XML_CATEGORY, task.Category),
                new XAttribute(XML_REFERENCE_ARCHIVED, task.IsTaskReferenceArchived),
                new XAttribute(XML_COLOR, task.Color),
                new XAttribute(XML_COMPLEXITY, task.Complexity),
                new XAttribute(XML_ESTIMATE, task.Estimate),
                new XAttribute(XML_TIME, task.TrackedTime.TotalSeconds),
                new XAttribute(XML_DUEDATE, task.DueDate.HasValue ? task.DueDate.Value.ToString() : string.Empty),
                new XAttribute(XML_START, task.StartDate.HasValue ? task.StartDate.Value.ToString() : string.Empty),
                new XAttribute(XML_END, task.EndDate.HasValue ? task.EndDate.Value.ToString() : string.Empty),
                new XAttribute(XML_COMPLETED, task.IsCompleted),
                new XElement(XML_TITLE, task.Title),
                new XElement(XML_ALERT, task.Alert),
                new XElement(XML_ROWNAME, task.Row),
                new XElement(XML_COLUMNNAME, task.State),
                new XElement(XML_DESCRIPTION, task.Description));

            // The ChildTasks wrapper is written only when there are children; XMLToTask treats a
            // missing wrapper as no children.
            if (task.ChildTasks.Count > 0)
            {
                XElement childTasks = new XElement(XML_CHILDS);

                foreach (SerializableTask childTask in task.ChildTasks)
                    childTasks.Add(TaskToXML(childTask));

                result.Add(childTasks);
            }

            return result;
        }

        private SerializableTask XMLToTask(XElement taskXML)
        {
            SerializableTask task = new SerializableTask();

            task.Assignee = taskXML.GetAttribute(XML_ASSIGNEE, string.Empty);
            task.Category = taskXML.GetAttribute(XML_CATEGORY, string.Empty);

            task.Color = taskXML.GetAttribute(XML_COLOR, default(int));
            task.Complexity = taskXML.GetAttribute(XML_COMPLEXITY, default(double));
            task.Estimate = taskXML.GetAttribute(XML_ESTIMATE, default(double));
            // Tracked time is read back as seconds, e.g. 5400 gives 1:30:00.
            task.TrackedTime = TimeSpan.FromSeconds(taskXML.GetAttribute(XML_TIME, default(double)));
            task.IsTaskReferenceArchived = taskXML.GetAttribute(XML_REFERENCE_ARCHIVED, false);

            // Each text element falls back to an empty string when it is missing.
            task.Title = taskXML.Element(XML_TITLE) != null ? taskXML.Element(XML_TITLE).Value : string.Empty;
            task.IsCompleted = taskXML.GetAttribute(XML_COMPLETED, false);
            // Each date is read in its own try block. A value that fails to convert leaves only
            // that date as the new SerializableTask had it, instead of failing the whole import.
            try
            {
                task.DueDate = taskXML.GetAttribute(XML_DUEDATE, default(DateTime?));
            }
            catch { }
            try
            {
                task.StartDate = taskXML.GetAttribute(XML_START, default(DateTime?));
            }
            catch { }
            try
            {
                task.EndDate = taskXML.GetAttribute(XML_END, default(DateTime?));
            }
            catch { }
            task.Row = taskXML.Element(XML_ROWNAME) != null ? taskXML.Element(XML_ROWNAME).Value : string.Empty;
            task.State = taskXML.Element(XML_COLUMNNAME) != null ? taskXML.Element(XML_COLUMNNAME).Value : string.Empty;
            task.Description = taskXML.Element(XML_DESCRIPTION) != null ? taskXML.Element(XML_DESCRIPTION).Value : string.Empty;
            task.Alert = taskXML.Element(XML_ALERT) != null ? taskXML.Element(XML_ALERT).Value : string.Empty;

            XElement childTasksXML = taskXML.Element(XML_CHILDS);

            if (childTasksXML != null)
            {
                // Children are read from Task elements inside ChildTasks, matching what TaskToXML
                // writes, and the recursion handles any depth.
                foreach (XElement childTaskXML in childTasksXML.Elements(XML_TASK))
                {
                    task.ChildTasks.Add(this.XMLToTask(childTaskXML));
                }
            }

            return task;
        }

        public override IOActionResult ImportFrom(IUnityContainer container, string targetPath)
        {
            // Created before loading so tasks can be added as they are read; if anything throws, a
            // new result carrying the exception is returned, and tasks already read are discarded.
            IOActionResult result = new IOActionResult(null);
            try
            {
                XElement root = XElement.Load(targetPath);

                // Only the root's direct Task children are read here; nested tasks come through
                // XMLToTask's recursion.
                IEnumerable<XElement> tasks = root.Elements(XML_TASK);

                foreach (XElement task in tasks)
                    result.ResultTasks.Add(XMLToTask(task));
            }
            catch (Exception e)
            {
                return new IOActionResult(e);
            }

            return result;
        }
    }
}
