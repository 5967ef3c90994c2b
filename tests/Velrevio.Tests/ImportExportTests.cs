/*
 * Tests moving task data between files and the import and export sources. Each test writes its
 * input into a temporary folder, runs one source's ImportFrom or export method, and checks the
 * task tree it returns or the cells and lines read back from the written file. The constructor
 * makes a folder with a random name for each test instance, and Dispose deletes it with its
 * contents, so files from different tests never meet. Board() builds the two-level tree shared by
 * the export tests, which fill in extra fields before exporting where the format needs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OfficeOpenXml;
using Velrevio.ImportExport;
using Velrevio.ImportExport.IOSources;
using Velrevio.ImportExport.ViewModels;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// Each import source reads a file written here into the task tree the import puts on the
    /// board; the exports write files that are read back.
    /// </summary>
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// A new Guid in "N" form (32 hex digits, no hyphens) gives each test instance its own
        /// folder under the temp path.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "velrevio-io-" + Guid.NewGuid().ToString("N"));

        public ImportExportTests() { Directory.CreateDirectory(dir); }
        /// <summary>
        /// Recursive delete removes every file the test wrote; xUnit calls Dispose after each test
        /// because the class is IDisposable.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Writes the content as UTF-8 into the test folder and returns the full path for a source
        /// to read.
        /// </summary>
        string Write(string name, string content)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, content, Encoding.UTF8);
            return path;
        }

        [Fact]
        public void CsvImportReadsQuotedFieldsAndBuildsTheTreeFromIdAndParent()
        {
            // Fields are separated by semicolons. The first title is quoted so its semicolon stays
            // inside the field, and "" inside quotes stands for one quote character. Id and Parent
            // link rows 2→1 and 3→2, while rows 1 and 4 have no parent; the last Due value is not
            // a date.
            var path = Write("t.csv", "Title;Description;State;Row;Id;Parent;Estimate;Due\n" +
                "\"Write; spec\";\"say \"\"hi\"\"\";Doing;R1;1;;3;2026-01-31\n" +
                "Child;;ToDo;R1;2;1;;\nGrandchild;;ToDo;R1;3;2;;\nOther;;Done;R2;4;;;not a date\n");

            var result = new CSVSource().ImportFrom(null, path);

            // The import's exception text becomes the assertion message, so a failed import shows
            // its cause.
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            // Only rows with an empty Parent become roots, in file order, so Id 1 and Id 4 are the
            // two results and Child and Grandchild are nested below.
            Assert.Equal(new[] { "Write; spec", "Other" }, result.ResultTasks.Select(t => t.Title));
            var first = result.ResultTasks[0];
            Assert.Equal("say \"hi\"", first.Description);
            // Estimate "3" is read as 3.0, and the State and Row columns are copied as text.
            Assert.Equal(("Doing", "R1", 3.0), (first.State, first.Row, first.Estimate.Value));
            Assert.Equal(new DateTime(2026, 1, 31), first.DueDate);
            // Id 2 names Parent 1 and Id 3 names Parent 2, which gives the chain Write; spec →
            // Child → Grandchild.
            Assert.Equal("Grandchild", first.ChildTasks.Single().ChildTasks.Single().Title);
            // A Due value that cannot be parsed leaves DueDate null instead of failing the whole
            // import.
            Assert.Null(result.ResultTasks[1].DueDate);
        }

        [Fact]
        public void CsvImportFailsWholeOnARowShorterThanTheHeader()
        {
            // The header has three fields but the row "B" has only one, so reading its second and
            // third fields goes past the end of the split row.
            var path = Write("bad.csv", "title;description;state\nA;a;ToDo\nB\n");

            var result = new CSVSource().ImportFrom(null, path);

            Assert.False(result.IsSuccessful);
            // The error is returned in the result instead of being thrown, and row A, which parsed
            // before the bad row, is not returned either.
            Assert.IsType<IndexOutOfRangeException>(result.Exception);
            Assert.Empty(result.ResultTasks);
        }

        [Fact]
        public void XmlImportReadsNestedTasksAndGivesAMissingNameAnEmptyTitle()
        {
            // Assignee, Color, TrackedTime and IsCompleted are attributes, and Name, ColumnName
            // and RowName are child elements. The nested Task has a Description but no Name.
            var path = Write("t.xml", "<Tasks><Task Assignee='ann' Color='2' TrackedTime='5400' IsCompleted='true'>" +
                "<Name>A</Name><ColumnName>Doing</ColumnName><RowName>R1</RowName>" +
                "<ChildTasks><Task><Description>d</Description></Task></ChildTasks></Task><Task><Name>B</Name></Task></Tasks>");

            var result = new XMLSource().ImportFrom(null, path);

            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            var a = result.ResultTasks[0];
            // ColumnName maps to State and RowName to Row, and Color is read as an int.
            Assert.Equal(("A", "ann", 2, "Doing", "R1", true), (a.Title, a.Assignee, a.Color.Value, a.State, a.Row, a.IsCompleted));
            // TrackedTime='5400' is read as seconds: 5400 s = 90 minutes.
            Assert.Equal(TimeSpan.FromMinutes(90), a.TrackedTime);
            // The nested task has no Name element, and its Title comes back as an empty string,
            // not null.
            Assert.Equal(("", "d"), (a.ChildTasks.Single().Title, a.ChildTasks.Single().Description));
            Assert.Equal("B", result.ResultTasks[1].Title);
        }

        [Fact]
        public void MsProjectImportNestsByOutlineLevelAndSkipsTheSummaryAndBlankRows()
        {
            // UID 0 at OutlineLevel 0 is the project summary and UID 3 has no Name. Build sits at
            // level 2 under Phase. Work PT16H0M0S is an ISO 8601 duration of 16 hours, and the
            // Assignment links task UID 2 to resource UID 7, named ann.
            var path = Write("p.xml", "<Project xmlns='http://schemas.microsoft.com/project'><Tasks>" +
                "<Task><UID>0</UID><Name>Plan</Name><OutlineLevel>0</OutlineLevel></Task>" +
                "<Task><UID>1</UID><Name>Phase</Name><OutlineLevel>1</OutlineLevel><Start>2026-01-05T08:00:00</Start></Task>" +
                "<Task><UID>2</UID><Name>Build</Name><OutlineLevel>2</OutlineLevel><Work>PT16H0M0S</Work><PercentComplete>100</PercentComplete><Notes>n</Notes></Task>" +
                "<Task><UID>3</UID><OutlineLevel>1</OutlineLevel></Task>" +
                "<Task><UID>4</UID><Name>Ship</Name><OutlineLevel>1</OutlineLevel></Task></Tasks>" +
                "<Resources><Resource><UID>7</UID><Name>ann</Name></Resource></Resources>" +
                "<Assignments><Assignment><TaskUID>2</TaskUID><ResourceUID>7</ResourceUID></Assignment></Assignments></Project>");

            var result = new MSProjectXMLSource().ImportFrom(null, path);

            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            // The level-0 summary and the nameless UID 3 are dropped, which leaves the two named
            // level-1 tasks as roots.
            Assert.Equal(new[] { "Phase", "Ship" }, result.ResultTasks.Select(t => t.Title));
            Assert.Equal(new DateTime(2026, 1, 5, 8, 0, 0), result.ResultTasks[0].StartDate);
            var build = result.ResultTasks[0].ChildTasks.Single();
            // Work of 16 hours gives Estimate 16.0 and PercentComplete 100 gives IsCompleted. The
            // resource name found through the assignment becomes Assignee, and ParentID holds the
            // parent's UID "1" as text.
            Assert.Equal(("Build", "n", 16.0, true, "ann", "1"), (build.Title, build.Description, build.Estimate.Value, build.IsCompleted, build.Assignee, build.ParentID));
            // Ship has no Work element, so its Estimate stays null.
            Assert.Null(result.ResultTasks[1].Estimate);
        }

        [Fact]
        public void MsProjectImportOfAFileThatIsNoXmlFails()
        {
            // Semicolon-separated text is not XML; the parse error must come back as a failed
            // result with no tasks.
            var result = new MSProjectXMLSource().ImportFrom(null, Write("p.xml", "Name;Work"));

            Assert.False(result.IsSuccessful);
            Assert.Empty(result.ResultTasks);
        }

        /// <summary>
        /// One root "p" with one child "c". The root's title holds a quote and a semicolon to test
        /// escaping, its Description is null, and UserVisibleId 7 and 8 appear as #7 and #8 in the
        /// XLSX export.
        /// </summary>
        static List<SerializableTask> Board()
        {
            var child = new SerializableTask { ID = "c", ParentID = "p", Title = "Child", State = "ToDo", Estimate = 1, UserVisibleId = 8 };
            return new List<SerializableTask> { new SerializableTask { ID = "p", Title = "Say \"hi\"; now", Description = null, State = "Doing",
                Row = "R1", Assignee = "ann", Estimate = 4, IsCompleted = true, UserVisibleId = 7, ChildTasks = { child } } };
        }

        [Fact]
        public void CsvExportIsReadBackByTheCsvImport()
        {
            var path = Path.Combine(dir, "out.csv");
            Assert.True(new CSVSource().ExportTo(path, Board()).IsSuccessful);

            // The file has one root line and one child line, but the import nests the child under
            // its parent, so Single finds only the root.
            var back = new CSVSource().ImportFrom(null, path).ResultTasks.Single();

            // The title's quote and semicolon survive the round trip, and the null Description
            // comes back as an empty string.
            Assert.Equal(("Say \"hi\"; now", "", "Doing", "R1", "ann", 4.0, true), (back.Title, back.Description, back.State, back.Row, back.Assignee, back.Estimate.Value, back.IsCompleted));
            Assert.Equal("Child", back.ChildTasks.Single().Title);
        }

        [Fact]
        public void XmlExportIsReadBackByTheXmlImport()
        {
            var path = Path.Combine(dir, "out.xml");
            var tasks = Board();
            // As the board export fills them: never null.
            tasks[0].Color = 3;
            tasks[0].ChildTasks[0].Color = 1;
            // Complexity is set to 0 on both tasks through a chained assignment.
            tasks[0].Complexity = tasks[0].ChildTasks[0].Complexity = 0;
            tasks[0].Description = "d";
            tasks[0].ChildTasks[0].Description = "";

            Assert.True(new XMLSource().ExportTo(path, tasks).IsSuccessful);
            var back = new XMLSource().ImportFrom(null, path).ResultTasks.Single();

            // Only the root is checked field by field; for the child, the test checks that its
            // title and state come back under the root.
            Assert.Equal(("Say \"hi\"; now", "d", 3, "ann"), (back.Title, back.Description, back.Color.Value, back.Assignee));
            Assert.Equal(("Child", "ToDo"), (back.ChildTasks.Single().Title, back.ChildTasks.Single().State));
        }

        [Fact]
        public void XmlExportOfTrackedTimeWithFractionalSecondsIsReadBack()
        {
            var path = Path.Combine(dir, "time.xml");
            // 90.5 seconds has a fractional part, so the exported TrackedTime must be read back to
            // the exact TimeSpan and not rounded to 90 or 91 seconds.
            var task = new SerializableTask { Title = "A", Color = 0, Complexity = 0, Estimate = 0, TrackedTime = TimeSpan.FromSeconds(90.5) };

            Assert.True(new XMLSource().ExportTo(path, new[] { task }).IsSuccessful);
            var result = new XMLSource().ImportFrom(null, path);

            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            Assert.Equal(TimeSpan.FromSeconds(90.5), result.ResultTasks.Single().TrackedTime);
        }

        [Fact]
        public void XlsxExportWritesATaskRowAndItsSubtaskUnderIt()
        {
            var path = Path.Combine(dir, "out.xlsx");
            var tasks = Board();
            tasks[0].Description = "d";

            Assert.True(new XLSXSource().ExportTo(path, tasks).IsSuccessful);

            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var ws = package.Workbook.Worksheets["Tasks"];
                // Row 1 holds the headers, so the root is on row 2. Column 1 is the '#'-prefixed
                // UserVisibleId, column 2 the parent's id (empty for a root), column 3 the title
                // and column 5 the state.
                Assert.Equal(("#7", "", "Say \"hi\"; now", "Doing"), (ws.Cells[2, 1].Text, ws.Cells[2, 2].Text, ws.Cells[2, 3].Text, ws.Cells[2, 5].Text));
                // The subtask follows on row 3 with its parent shown as #7.
                Assert.Equal(("#8", "#7", "Child"), (ws.Cells[3, 1].Text, ws.Cells[3, 2].Text, ws.Cells[3, 3].Text));
            }
        }

        [Fact]
        public void WorkflowExportWritesTheTaskCountOfEachCellAndLeavesEmptyCellsBlank()
        {
            var path = Path.Combine(dir, "wf.xlsx");
            var moved = new List<TaskVM> { new TaskVM { Title = "a" }, new TaskVM { Title = "b" } };
            var workflow = new WorkflowVM
            {
                Sections = new List<WorkflowSectionVM> { new WorkflowSectionVM { Header = "S", Columns = new List<WorkflowColumnVM> {
                    new WorkflowColumnVM { Header = "ToDo", Values = new List<CellVM> { new CellVM { IsBlank = true }, new CellVM { IsNegative = true, Tasks = new List<TaskVM>() } } },
                    new WorkflowColumnVM { Header = "Done", Values = new List<CellVM> { new CellVM { Tasks = moved }, new CellVM { IsBlank = true } } } } } }
            };

            Assert.True(new XLSXSource().ExportWorkflow(path, workflow).IsSuccessful);

            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var ws = package.Workbook.Worksheets["Workflow"];
                Assert.Equal(("S", "ToDo", "Done"), (ws.Cells[1, 3].Text, ws.Cells[2, 3].Text, ws.Cells[2, 4].Text));
                // Cells go down from row 3, one row for each cell index. Done's first cell (3,4)
                // shows its task count 2, and the negative empty cell (4,3) and the blank cell
                // (3,3) stay empty.
                Assert.Equal(("2", "", ""), (ws.Cells[3, 4].Text, ws.Cells[4, 3].Text, ws.Cells[3, 3].Text));
            }
        }

        [Fact]
        public void TrackedActivitiesCsvExportWritesOneCommaSeparatedLinePerActivity()
        {
            var path = Path.Combine(dir, "time.csv");
            // The task name and the date each contain a comma, which would otherwise split the
            // line into extra fields.
            var activity = new ExportableActivity { TaskName = "Fix, now", ParentTaskName = "Story", Username = "ann", Date = "1,2", RowName = "R",
                CategoryName = "c", ParentCategoryName = "pc", TrackedSeconds = 5400, Estimation = 2, Complexity = 3 };

            Assert.True(new CSVSource().ExportTrackedActivities(path, new[] { activity }).IsSuccessful);

            // The comma in the task name is dropped ("Fix now") and the comma in the date becomes
            // a dot ("1.2"). RowName is not written, and the tracked time stays as raw seconds
            // (5400).
            Assert.Equal(new[] { "parent task,title,assignee,datefinished,parent category,category,estimate,complexity,tracked", "Story,Fix now,ann,1.2,pc,c,2,3,5400" },
                File.ReadAllLines(path));
        }

        [Fact]
        public void BoardLogTextExportWritesUtf8Text()
        {
            var path = Path.Combine(dir, "log.txt");

            // The non-ASCII character and the bare \n must read back unchanged as UTF-8.
            Assert.True(new TXTSource().ExportBoardLogs(path, "Änderung\nzwei").IsSuccessful);

            Assert.Equal("Änderung\nzwei", File.ReadAllText(path, Encoding.UTF8));
        }
    }
}
