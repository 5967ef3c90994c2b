/*
 * Builds a tree of SerializableTask objects from a Microsoft Project XML file for the import
 * wizard. Resources and assignments are read once up front and used to find each task's assignee.
 * Tasks are then read in file order, and a stack of open parents places each one by its outline
 * level. Any failure gives an IOActionResult carrying the exception instead of partial tasks.
 */
namespace Velrevio.ImportExport.IOSources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Reads the tasks of a Microsoft Project XML file (File / Save As / XML). The outline levels
    /// give the hierarchy: a task goes under the nearest task above it with a lower level. The
    /// project summary task (level 0) and blank rows (no name) are skipped.
    /// </summary>
    public class MSProjectXMLSource : IOSourceBase
    {
        public override IOActionResult ImportFrom(IUnityContainer container, string targetPath)
        {
            var result = new IOActionResult();
            try
            {
                XElement root = XElement.Load(targetPath);
                // Every lookup below uses the root's own namespace, so elements match whatever
                // namespace the file declares.
                XNamespace ns = root.Name.Namespace;
                // Resources are keyed by UID, and a missing UID becomes the empty key; two
                // resources with the same key make ToDictionary throw, which ends the import
                // through the catch below.
                var resources = root.Elements(ns + "Resources").Elements(ns + "Resource")
                    .ToDictionary(r => (string)r.Element(ns + "UID") ?? string.Empty, r => (string)r.Element(ns + "Name"));
                var assignments = root.Elements(ns + "Assignments").Elements(ns + "Assignment").ToList();
                // Open parents by outline level.
                var parents = new Stack<KeyValuePair<int, SerializableTask>>();
                foreach (XElement taskXML in root.Elements(ns + "Tasks").Elements(ns + "Task"))
                {
                    // A task without OutlineLevel is treated as top level.
                    int level = (int?)taskXML.Element(ns + "OutlineLevel") ?? 1;
                    string name = (string)taskXML.Element(ns + "Name");
                    if (level < 1 || string.IsNullOrWhiteSpace(name))
                        continue;
                    string uid = (string)taskXML.Element(ns + "UID");
                    // Takes the first assignment of this task whose resource is known, so
                    // unassigned tasks or unknown resources get an empty assignee.
                    string resourceUid = assignments.Where(a => (string)a.Element(ns + "TaskUID") == uid)
                        .Select(a => (string)a.Element(ns + "ResourceUID")).FirstOrDefault(r => r != null && resources.ContainsKey(r));
                    var task = new SerializableTask
                    {
                        ID = uid,
                        Title = name,
                        Description = (string)taskXML.Element(ns + "Notes") ?? string.Empty,
                        StartDate = (DateTime?)taskXML.Element(ns + "Start"),
                        EndDate = (DateTime?)taskXML.Element(ns + "Finish"),
                        IsCompleted = ((int?)taskXML.Element(ns + "PercentComplete") ?? 0) >= 100,
                        Estimate = Hours(taskXML.Element(ns + "Work")),
                        Assignee = resourceUid != null ? resources[resourceUid] ?? string.Empty : string.Empty
                    };
                    // Pops open tasks at the same or a deeper level. For levels 1, 2, 3, 2, the
                    // second 2 pops the 3 and the first 2, so the level-1 task becomes its parent.
                    while (parents.Count > 0 && parents.Peek().Key >= level)
                        parents.Pop();
                    if (parents.Count == 0)
                        result.ResultTasks.Add(task);
                    else
                    {
                        task.ParentID = parents.Peek().Value.ID;
                        parents.Peek().Value.ChildTasks.Add(task);
                    }
                    parents.Push(new KeyValuePair<int, SerializableTask>(level, task));
                }
            }
            catch (Exception e)
            {
                // Covers an unreadable file, a duplicate resource key and a malformed Work
                // duration alike.
                return new IOActionResult(e);
            }
            return result;
        }

        /// <summary>
        /// Work is an XML duration such as PT16H0M0S; none or zero gives no estimate.
        /// </summary>
        private static double? Hours(XElement duration)
        {
            if (duration == null || string.IsNullOrEmpty(duration.Value)) return null;
            // PT16H0M0S parses to 16 hours; text that is not an XML duration throws.
            double hours = XmlConvert.ToTimeSpan(duration.Value).TotalHours;
            // Negative durations also give no estimate.
            return hours > 0 ? hours : (double?)null;
        }
    }
}
