/*
 * Moves tasks between a hierarchy of SerializableTask objects and semicolon-delimited CSV files,
 * and also writes tracked activities and users as comma-delimited CSV. Export flattens the task
 * tree parent-first into rows with quoted text fields. Import reads the header row, maps each
 * column to a task field by name, builds one task per row and then rebuilds parent and child links
 * from the id columns. The column index fields are state shared between these steps:
 * MapHeaderIndexes must run before rows are read and before OrganizeHierarchy, which checks them
 * too. Each public method returns failures as an IOActionResult carrying the exception instead of
 * throwing.
 */
using Velrevio.Common.Extensions;
using Velrevio.Common.Utils;
using Velrevio.ImportExport.ViewModels;
using Velrevio.Model;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Velrevio.ImportExport.IOSources
{
    public class CSVSource : IOSourceBase
    {
        /// <summary>
        /// Header names are lowercase because imported headers are lowercased before being matched
        /// against them with Contains, so matching ignores case; export writes the same names as
        /// headers.
        /// </summary>
        private string TITLE_HEADER = "title";
        private string PARENT_TITLE_HEADER = "parent task";
        private string DESCRIPTION_HEADER = "description";
        private string STATE_HEADER = "state";
        private string ROW_HEADER = "row";
        private string ASSIGNEE_HEADER = "assignee";
        private string CATEGORY_HEADER = "category";
        private string PARENT_CATEGORY_HEADER = "parent category";
        private string ESTIMATE_HEADER = "estimate";
        private string COMPLEXITY_HEADER = "complexity";
        private string COLOR_HEADER = "color";
        private string ALERT_HEADER = "alert";
        private string TIME_HEADER = "tracked";
        private string IS_ARCHIVED_HEADER = "archived";
        private string ID_HEADER = "id";
        private string PARENT_ID_HEADER = "parent";
        private string DUEDATE_HEADER = "due";
        private string DATE_HEADER = "datefinished";
        private string COMPLETED_HEADER = "iscompleted";
        private string START_HEADER = "start";
        private string END_HEADER = "end";
        /// <summary>
        /// Delimiter for task export and import only; the activity and user exports use a comma.
        /// </summary>
        private string SEPARATOR = ";";
        /// <summary>
        /// Column positions used on import, where -1 means the column is absent. These starting
        /// values follow the ExportTo column order, but ImportFrom always replaces them through
        /// MapHeaderIndexes before reading any row.
        /// </summary>
        private int titleIndex = 0;
        private int descriptionIndex = 1;
        private int stateIndex = 2;
        private int rowIndex = 3;
        private int assigneeIndex = 4;
        private int estimateIndex = 5;
        private int complexityIndex = 6;
        private int colorIndex = 7;
        private int alertIndex = 8;
        private int timeIndex = 9;
        private int isArchivedReferenceIndex = 10;
        private int idIndex = 11;
        private int parentIdIndex = 12;
        private int categoryIndex = 13;
        private int dueDateIndex = 14;
        private int completedIndex = 15;
        private int startDateIndex = 16;
        private int endDateIndex = 17;

        public override IOActionResult ExportTo(string targetPath, IEnumerable<SerializableTask> tasks)
        {
            var tasksToExport = new List<SerializableTask>();
            // ExportTask flattens depth-first with each parent ahead of its children: a task with
            // children B and C, and grandchild D under B, yields the rows task, B, D, C.
            tasks.Do(t => ExportTask(t, tasksToExport));

            try
            {
                using (var stream = new StreamWriter(targetPath, false, Encoding.UTF8))
                {

                    // Column order here matches the default index fields. TrackedTime is written
                    // as total seconds, which ImportFrom turns back with TimeSpan.FromSeconds;
                    // only the text columns go through FormatString.
                    tasksToExport.GetExporter(SEPARATOR)
                      .AddExportableColumn(x => FormatString(x.Title), TITLE_HEADER)
                      .AddExportableColumn(x => FormatString(x.Description), DESCRIPTION_HEADER)
                      .AddExportableColumn(x => x.State, STATE_HEADER)
                      .AddExportableColumn(x => FormatString(x.Row), ROW_HEADER)
                      .AddExportableColumn(x => x.Assignee, ASSIGNEE_HEADER)
                      .AddExportableColumn(x => x.Estimate, ESTIMATE_HEADER)
                      .AddExportableColumn(x => x.Complexity, COMPLEXITY_HEADER)
                      .AddExportableColumn(x => x.Color, COLOR_HEADER)
                      .AddExportableColumn(x => FormatString(x.Alert), ALERT_HEADER)
                      .AddExportableColumn(x => x.TrackedTime.TotalSeconds, TIME_HEADER)
                      .AddExportableColumn(x => x.IsTaskReferenceArchived, IS_ARCHIVED_HEADER)
                      .AddExportableColumn(x => x.ID, ID_HEADER)
                      .AddExportableColumn(x => x.ParentID, PARENT_ID_HEADER)
                      .AddExportableColumn(x => x.Category, CATEGORY_HEADER)
                      .AddExportableColumn(x => x.DueDate, DUEDATE_HEADER)
                      .AddExportableColumn(x => x.IsCompleted, COMPLETED_HEADER)
                      .AddExportableColumn(x => x.StartDate, START_HEADER)
                      .AddExportableColumn(x => x.EndDate, END_HEADER)
                      .AsCSVString(stream);
                }
            }
            catch (Exception ex)
            {
                // Failures opening or writing the file come back in the result instead of being
                // thrown.
                return new IOActionResult(ex);
            }

            return new IOActionResult();
        }

        /// <summary>
        /// Applies CSV quoting by doubling each embedded quote and wrapping the whole value in
        /// quotes, so delimiters and line breaks inside the text stay in one field. Example: He
        /// said "hi" becomes "He said ""hi""". The argument must be non-null, which ExportTask
        /// arranges for the four text fields.
        /// </summary>
        private string FormatString(string data)
        {

            if (data.Contains("\""))
            {
                data = data.Replace("\"", "\"\"");
            }
            data = string.Format("\"{0}\"", data);
            return data;

        }

        /// <summary>
        /// Recursively appends the task, then its descendants. It changes the tasks passed in,
        /// replacing a null Title, Description, Alert or Row with an empty string, because
        /// FormatString calls Contains on those values and would throw on null.
        /// </summary>
        private void ExportTask(SerializableTask task, List<SerializableTask> tasksToExport)
        {
            if (task.Title == null) task.Title = string.Empty;
            if (task.Description == null) task.Description = string.Empty;
            if (task.Alert == null) task.Alert = string.Empty;
            if (task.Row == null) task.Row = string.Empty;

            tasksToExport.Add(task);
            task.ChildTasks.Do(t => ExportTask(t, tasksToExport));
        }

        /// <summary>
        /// Works in one pass: the header row, then one task per remaining row, then hierarchy
        /// building. If an exception occurs at any point, the catch replaces the result with a
        /// failed one, so no tasks are returned.
        /// </summary>
        public override IOActionResult ImportFrom(Microsoft.Practices.Unity.IUnityContainer container, string targetPath)
        {
            var result = new IOActionResult();
            var tasks = new List<SerializableTask>();

            try
            {
                // The encoding comes from FilesHelper, and the parser's third argument also lets
                // it detect the encoding from a byte order mark.
                var encoding = FilesHelper.GetEncoding(targetPath);


                using (TextFieldParser parser = new TextFieldParser(targetPath, encoding, true))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(SEPARATOR);

                    // The first row is taken as the headers and lowercased for MapHeaderIndexes.
                    // On an empty file ReadFields returns null and Select throws, which ends in a
                    // failed result.
                    var headers = parser.ReadFields().Select(s => s.ToLower()).ToArray();

                    MapHeaderIndexes(headers);

                    // The parser treats fields as possibly quoted by default, so values quoted by
                    // FormatString come back without their quotes.
                    while (!parser.EndOfData)
                    {
                        string[] fields = parser.ReadFields();

                        var newTask = new SerializableTask();

                        // A field is read only if its column was found. A row with fewer fields
                        // than a found index throws IndexOutOfRangeException, which fails the
                        // whole import.
                        if (titleIndex >= 0)
                            newTask.Title = fields[titleIndex];
                        if (descriptionIndex >= 0)
                            newTask.Description = fields[descriptionIndex];
                        if (stateIndex >= 0)
                            newTask.State = fields[stateIndex];
                        if (rowIndex >= 0)
                            newTask.Row = fields[rowIndex];
                        if (assigneeIndex >= 0)
                            newTask.Assignee = fields[assigneeIndex];
                        if (categoryIndex >= 0)
                            newTask.Category = fields[categoryIndex];
                        if (alertIndex >= 0)
                            newTask.Alert = fields[alertIndex];
                        if (idIndex >= 0)
                            newTask.ID = fields[idIndex];
                        if (parentIdIndex >= 0)
                            newTask.ParentID = fields[parentIdIndex];
                        // Numbers and booleans use TryParse with the current culture; a value that
                        // does not parse leaves the property at its default and the row is still
                        // kept.
                        if (estimateIndex >= 0)
                        {
                            if (double.TryParse(fields[estimateIndex], out var point))
                                newTask.Estimate = point;
                        }
                        if (complexityIndex >= 0)
                        {
                            if (double.TryParse(fields[complexityIndex], out var point))
                                newTask.Complexity = point;
                        }
                        if (colorIndex >= 0)
                        {
                            if (int.TryParse(fields[colorIndex], out var i))
                                newTask.Color = i;
                        }
                        if (timeIndex >= 0)
                        {
                            // The tracked column holds seconds, as ExportTo writes it; for
                            // example, 5400 becomes a TimeSpan of 1.5 hours.
                            if (double.TryParse(fields[timeIndex], out var seconds))
                                newTask.TrackedTime = TimeSpan.FromSeconds(seconds);
                        }
                        if (isArchivedReferenceIndex >= 0)
                        {
                            if (bool.TryParse(fields[isArchivedReferenceIndex], out var b))
                                newTask.IsTaskReferenceArchived = b;
                        }
                        if (estimateIndex >= 0)
                        {
                            if (double.TryParse(fields[estimateIndex], out var points))
                                newTask.Estimate = points;
                        }
                        // Unlike the numeric fields, a date that is empty or does not parse sets
                        // the property to null explicitly.
                        if (dueDateIndex >= 0)
                        {
                            if (DateTime.TryParse(fields[dueDateIndex], out var d))
                                newTask.DueDate = d;
                            else
                                newTask.DueDate = null;
                        }
                        if (completedIndex >= 0)
                        {
                            if (Boolean.TryParse(fields[completedIndex], out var c))
                                newTask.IsCompleted = c;
                        }
                        if (startDateIndex >= 0)
                        {
                            if (DateTime.TryParse(fields[startDateIndex], out var d))
                                newTask.StartDate = d;
                            else
                                newTask.StartDate = null;
                        }
                         if (endDateIndex >= 0)
                        {
                            if (DateTime.TryParse(fields[endDateIndex], out var d))
                                newTask.EndDate = d;
                            else
                                newTask.EndDate = null;
                        }
                        tasks.Add(newTask);
                    }
                    parser.Close();
                }

                // Runs after MapHeaderIndexes because it uses idIndex and parentIdIndex to decide
                // whether a hierarchy can be built.
                OrganizeHierarchy(tasks, result);
            }
            catch (Exception ex)
            {
                result = new IOActionResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Without both the id and parent columns, every task becomes a top-level result in file
        /// order. With them, only tasks with an empty parent id are added at the top, each carrying
        /// its subtree. A task whose parent id matches no task's id is not reachable from any root
        /// and is left out.
        /// </summary>
        private void OrganizeHierarchy(List<SerializableTask> tasks, IOActionResult result)
        {
            if (idIndex >= 0 && parentIdIndex >= 0)
            {
                var roots = tasks.Where(t => string.IsNullOrEmpty(t.ParentID));
                roots.Do(ri =>
                {
                    FindChildren(ri, tasks);
                    result.ResultTasks.Add(ri);
                });
            }
            else
                result.ResultTasks.AddRange(tasks);
        }

        /// <summary>
        /// Attaches every task whose ParentID equals parent.ID, then recurses into each attached
        /// child. Example: rows 1 (no parent), 2 (parent 1) and 3 (parent 2) give the chain 1, 2,
        /// 3. The comparison is an ordinal, case-sensitive string match, and the whole list is
        /// scanned for every task visited.
        /// </summary>
        private void FindChildren(SerializableTask parent, List<SerializableTask> tasks)
        {
            parent.ChildTasks.AddRange(tasks.Where(t => !string.IsNullOrEmpty(t.ParentID) && t.ParentID.Equals(parent.ID)));
            parent.ChildTasks.Do(t => FindChildren(t, tasks));
        }

        /// <summary>
        /// Sets each index to the position of a header that contains the field's name or one of its
        /// alternatives. Every check runs on every header and later matches overwrite earlier ones,
        /// so a field takes the last matching column and one header can set several fields.
        /// Example: the headers name and details give titleIndex 0 and descriptionIndex 1, and
        /// every other index stays -1.
        /// </summary>
        private void MapHeaderIndexes(string[] headers)
        {
            ResetIndexes();

            for (int i = 0; i < headers.Count(); i++)
            {
                if (headers[i].Contains(TITLE_HEADER) || headers[i].Equals("name"))
                    titleIndex = i;
                if (headers[i].Contains(DESCRIPTION_HEADER) || headers[i].Equals("details"))
                    descriptionIndex = i;
                if (headers[i].Contains(STATE_HEADER) || headers[i].Equals("column") || headers[i].Equals("lane"))
                    stateIndex = i;
                if (headers[i].Contains(ROW_HEADER) || headers[i].Equals("swimlane") || headers[i].Equals("sprint") || headers[i].Equals("iteration"))
                    rowIndex = i;
                if (headers[i].Contains(ASSIGNEE_HEADER) || headers[i].Equals("owner") || headers[i].Contains("user") || headers[i].Contains("member"))
                    assigneeIndex = i;
                if (headers[i].Contains(CATEGORY_HEADER) || headers[i].Equals("area") || headers[i].Equals("project"))
                    categoryIndex = i;
                if (headers[i].Contains(ESTIMATE_HEADER) || headers[i].Contains("time"))
                    estimateIndex = i;
                if (headers[i].Contains(COMPLEXITY_HEADER) || headers[i].Contains("points") || headers[i].Contains("storypoints") || headers[i].Contains("size"))
                    complexityIndex = i;
                if (headers[i].Contains(DUEDATE_HEADER) || headers[i].Contains("due") || headers[i].Contains("duedate") || headers[i].Contains("deadline"))
                    dueDateIndex = i;
                if (headers[i].Contains(COLOR_HEADER))
                    colorIndex = i;
                if (headers[i].Contains(ALERT_HEADER) || headers[i].Contains("blocker"))
                    alertIndex = i;
                if (headers[i].Contains(TIME_HEADER))
                    timeIndex = i;
                if (headers[i].Contains(IS_ARCHIVED_HEADER))
                    isArchivedReferenceIndex = i;
                if (headers[i].Contains(ID_HEADER))
                    idIndex = i;
                if (headers[i].Contains(PARENT_ID_HEADER))
                    parentIdIndex = i;
                if (headers[i].Contains(COMPLETED_HEADER))
                    completedIndex = i;
                if (headers[i].Contains(START_HEADER))
                    startDateIndex = i;
                if (headers[i].Contains(END_HEADER))
                    endDateIndex = i;
            }
        }

        /// <summary>
        /// The parent task name comes first, then the task name, as in the XLSX export. Commas are
        /// stripped from text so they cannot split fields, and commas in the date become dots.
        /// </summary>
        public override IOActionResult ExportTrackedActivities(string targetPath, IEnumerable<ExportableActivity> activities)
        {
            // Any exception while writing, including one from a null text value reaching Replace,
            // is returned in the result.
            try
            {
                using (StreamWriter writer = new StreamWriter(targetPath, false, Encoding.UTF8))
                {
                    // Header is CSV style with comma.
                    activities.GetExporter(",")
                        .AddExportableColumn(x => x.ParentTaskName.Replace(",", ""), PARENT_TITLE_HEADER)
                        .AddExportableColumn(x => x.TaskName.Replace(",", ""), TITLE_HEADER)
                        .AddExportableColumn(x => x.Username.Replace(",", ""), ASSIGNEE_HEADER)
                        .AddExportableColumn(x => x.Date.Replace(",", "."), DATE_HEADER)
                        .AddExportableColumn(x => x.ParentCategoryName.Replace(",", ""), PARENT_CATEGORY_HEADER)
                        .AddExportableColumn(x => x.CategoryName.Replace(",", ""), CATEGORY_HEADER)
                        .AddExportableColumn(x => x.Estimation, ESTIMATE_HEADER)
                        .AddExportableColumn(x => x.Complexity, COMPLEXITY_HEADER)
                        .AddExportableColumn(x => x.TrackedSeconds, TIME_HEADER)
                        .AsCSVString(writer);
                }
            }
            catch (Exception ex)
            {
                return new IOActionResult(ex);
            }

            return new IOActionResult();
        }

        /// <summary>
        /// Writes one comma-delimited row per user under fixed snake_case headers; unlike the other
        /// exports, it does not override a base method.
        /// </summary>
        public IOActionResult ExportUsers(string fileName, IEnumerable<User> users)
        {

            try
            {
                using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    // Header is CSV style with comma.
                    users.GetExporter(",")
                        .AddExportableColumn(x => x.Firstname, "first_name")
                        .AddExportableColumn(x => x.Lastname, "last_name")
                        .AddExportableColumn(x => x.Name, "username")
                        .AddExportableColumn(x => x.Email, "email")
                        .AsCSVString(writer);
                }
            }
            catch (Exception ex)
            {
                return new IOActionResult(ex);
            }

            return new IOActionResult();
        }

        /// <summary>
        /// Marks every column as absent, so columns that the current file lacks are skipped instead
        /// of keeping positions from an earlier import or from the defaults; ImportFrom checks each
        /// index with &gt;= 0 before reading.
        /// </summary>
        private void ResetIndexes()
        {
            titleIndex = -1;
            descriptionIndex = -1;
            stateIndex = -1;
            rowIndex = -1;
            assigneeIndex = -1;
            categoryIndex = -1;
            estimateIndex = -1;
            colorIndex = -1;
            complexityIndex = -1;
            alertIndex = -1;
            timeIndex = -1;
            isArchivedReferenceIndex = -1;
            idIndex = -1;
            parentIdIndex = -1;
            dueDateIndex = -1;
            completedIndex = -1;
            startDateIndex = -1;
            endDateIndex = -1;
        }
    }
}
