using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.ImportExport.ViewModels;
using Velrevio.Model.Entities;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Color = System.Drawing.Color;


namespace Velrevio.ImportExport.IOSources
{
    public class XLSXSource : IOSourceBase
    {
        /// <summary>
        /// The number of fixed log columns besides the hierarchy columns: number, category, state,
        /// changes and comments.
        /// </summary>
        private const int _columnCount = 5;
        private const int COLUMN_WIDTH = 20;
        /// <summary>
        /// Shared row cursor. The header and content writers read it and advance it, and each export
        /// sets it back to the first row before writing.
        /// </summary>
        private int _currentRow = 1;
        public override IOActionResult ExportTrackedActivities(string targetPath, IEnumerable<ExportableActivity> activities)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(targetPath);
                // The existing file is removed first. An ExcelPackage opened on an existing file
                // loads its contents, and the new sheet would then be added to the old workbook.
                if (fileInfo.Exists) { fileInfo.Delete(); }
                using (ExcelPackage package = new ExcelPackage(fileInfo))
                {
                    ExcelWorksheet ws = package.Workbook.Worksheets.Add("Tracked time");
                    _currentRow = 1;
                    WriteActivityHeaders(ws);
                    for (int i = 0; i < activities.Count(); i++)
                    {
                        ExportableActivity activity = activities.ElementAt(i);
                        WriteActivity(ws, activity);
                    }
                    // _currentRow now points at the row after the last activity, so the totals row
                    // goes directly below the data.
                    WirteTrackedTimeForumula(ws, _currentRow);
                    package.Save();
                }
            }
            catch (Exception e)
            {
                // Any failure, including file access, is returned as the result instead of being
                // thrown. Work already written is not saved.
                return new IOActionResult(e);
            }
            // A null error means the export succeeded.
            return new IOActionResult(null);
        }

        public IOActionResult ExportBoardLogs(string targetPath, IEnumerable<BoardLog> boardLogs)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(targetPath);
                if (fileInfo.Exists) { fileInfo.Delete(); }
                using (ExcelPackage package = new ExcelPackage(fileInfo))
                {
                    ExcelWorksheet ws = package.Workbook.Worksheets.Add("Change log");
                    _currentRow = 1;
                    // The widest item list sets how many task columns every row gets. Max throws
                    // on an empty sequence, and the catch below returns that exception as the
                    // result.
                    int maxHierarchyCount = boardLogs.Select(l => l.Items).Max(i => i.Count());
                    WriteBoardLogHeaders(ws, maxHierarchyCount);
                    for (int i = 0; i < boardLogs.Count(); i++)
                    {
                        BoardLog log = boardLogs.ElementAt(i);
                        WriteLog(ws, log, maxHierarchyCount, i);
                    }
                    package.Save();
                }
            }
            catch (Exception e)
            {
                return new IOActionResult(e);
            }
            return new IOActionResult(null);           
        }

        public IOActionResult ExportWorkflow(string targetPath, WorkflowVM workflowVM)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(targetPath);
                if (fileInfo.Exists) { fileInfo.Delete(); }
                using (ExcelPackage package = new ExcelPackage(fileInfo))
                {
                    ExcelWorksheet ws = package.Workbook.Worksheets.Add("Workflow");
                    WriteWorkflowSections(ws, workflowVM);
                    package.Save();
                }
            }
            catch (Exception e)
            {
                return new IOActionResult(e);
            }
            return new IOActionResult(null);           
        }
        
        #region Export task view

        /// <summary>
        /// Export the task trees into a file excel
        /// </summary>
        /// <param name="targetPath">path where the file will be written</param>
        /// <param name="tasks">tasks that are going to be export it</param>
        /// <returns></returns>
        public override IOActionResult ExportTo(string targetPath, IEnumerable<SerializableTask> tasks)
        {
			try
            {
                FileInfo fileInfo = new FileInfo(targetPath);
                if (fileInfo.Exists) { fileInfo.Delete(); }
                using (ExcelPackage package = new ExcelPackage(fileInfo))
                {
                    ExcelWorksheet ws = package.Workbook.Worksheets.Add("Tasks");
                    _currentRow = 1;
                    WriteTasksHeaders(ws);
                    // WriteTasksHeaders does not advance the row itself, so the first task lands
                    // on the next row here.
                    _currentRow++;
                    for (int i = 0; i < tasks.Count(); i++)
                    {
                        SerializableTask task = tasks.ElementAt(i);
                        // Top-level tasks are written with no parent. Their subtasks follow
                        // immediately below through recursion in WriteTask.
                        WriteTask(ws, task,null);
                    }
                    package.Save();
                }
            }
            catch (Exception e)
            {
                return new IOActionResult(e);
            }
            return new IOActionResult(null);

        }

        #endregion

        /// <summary>
        /// Lays the sections out as a mirrored matrix: startRow is used both as a row index
        /// (left-hand headers in columns 1 and 2) and as a column index (top headers in rows 1 and
        /// 2), so each workflow column gets one row and one column with the same number. Values
        /// fill downward from row 3 in that column.
        /// </summary>
        private void WriteWorkflowSections(ExcelWorksheet ws, WorkflowVM workflowVM)
        {
            // Starts at 3 because rows 1 and 2 and columns 1 and 2 hold the section and column
            // headers. For example, a first section with 3 columns takes rows 3 to 5 on the left
            // and columns 3 to 5 on top, and the next section starts at 6.
            int startRow = 3;
            workflowVM.Sections.Do(s =>
            {
                //WriteFirstOneCoulmn width for project
                int maxCellRow = (s.Columns.Count-1); //Project column has just one cell
                // The section header is merged vertically in column 1, across the rows its columns
                // occupy.
                MakeHeaderCell(ws.Cells[startRow, 1, startRow + maxCellRow, 1], ColorExtensions.ToSystemColor("#95959E"), Color.White);
                WriteMergedCell(ws, startRow, 1, maxCellRow, 0, s.Header);
                ws.Column(1).Width = COLUMN_WIDTH;
                ws.Column(2).Width = COLUMN_WIDTH;

                // The same section header is merged horizontally in row 1, across the columns its
                // columns occupy.
                MakeHeaderCell(ws.Cells[1, startRow, 1, startRow + maxCellRow], ColorExtensions.ToSystemColor("#95959E"), Color.White);
                WriteMergedCell(ws, 1, startRow, 0, maxCellRow, s.Header);
                s.Columns.Do(c =>
                {
                    // Each workflow column writes its values down its own column starting at row
                    // 3. That row sits just below the two header rows on top.
                    int valueRow = 3; //First value row is 3 becuse first row is the project, and second one the section name
                    // startRow is a column index here, so this widens the column holding this
                    // workflow column's values.
                    ws.Column(startRow).Width = COLUMN_WIDTH;
                    MakeHeaderCell(ws.Cells[startRow, 2], ColorExtensions.ToSystemColor("#61626F"), Color.White);
                    WriteCell(ws, startRow, 2, c.Header);
                    MakeHeaderCell(ws.Cells[2, startRow], ColorExtensions.ToSystemColor("#61626F"), Color.White);
                    WriteCell(ws, 2, startRow, c.Header);
                    c.Values.Do(v =>
                    {
                        ExcelRange cell = ws.Cells[valueRow, startRow];
                        // The count is written only when the cell has tasks. The fill colour is
                        // applied either way.
                        if (v.HasTasks)
                        {
                            WriteCell(ws, valueRow, startRow, v.Count);
                        }
                        // Blank takes precedence over negative. Any value that is neither blank
                        // nor negative gets the third colour.
                        if (v.IsBlank)
                        {
                            MakeHeaderCell(cell, ColorExtensions.ToSystemColor("#4F81BD"), Color.White);
                        }
                        else if (v.IsNegative)
                        {
                            MakeHeaderCell(cell, ColorExtensions.ToSystemColor("#C0504D"), Color.White);
                        }
                        else
                        {                        
                            MakeHeaderCell(cell, ColorExtensions.ToSystemColor("#9BBB59"), Color.White);
                        }
                        valueRow++;
                    });
                    // Advances both the row of the left header and the column of the top header,
                    // which keeps the matrix square.
                    startRow++;
                });
            });
        }

        #region Write headers

        /// <summary>
        /// Writes the headers of a log file
        /// </summary>
        /// <param name="ws">excel worksheat in which the headers are going to be written</param>
        private void WriteBoardLogHeaders(ExcelWorksheet ws, int maxHierarchyCount)
        {
            int column = 1;
            SetBold(ws.Cells[_currentRow, 1]);
            // The export date sits alone on the first row. The += 2 below leaves a blank row
            // before the column headers.
            ws.Cells[_currentRow, 1].Value = DateTime.Now.ToShortDateString();
            _currentRow += 2;

            // The header band spans the same maxHierarchyCount + _columnCount columns as the data
            // rows in WriteLog.
            MakeHeaderCell(ws.Cells[_currentRow, 1, _currentRow, maxHierarchyCount + _columnCount]);
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_number");
            ws.Column(column).Width = 5;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_category");
            ws.Column(column).Width = COLUMN_WIDTH;
            column++;
            for (int i = 0; i < maxHierarchyCount; i++)
            {
                // Each hierarchy level gets its own header, formed from the localized label
                // followed by its zero-based index.
                ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_task") + i;
                ws.Column(column).Width = 30;
                column++;
            }
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_state");
            ws.Column(column).Width = 15;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_changes");
            ws.Column(column).Width = 50;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_comments");
            ws.Column(column).Width = 50;
            _currentRow++;
        }

        /// <summary>
        /// Writes the headers of a tasks export file
        /// </summary>
        /// <param name="ws">excel worksheat in which the headers are going to be written</param>
        private void WriteTasksHeaders(ExcelWorksheet ws)
        {
            int column = 1;
            SetBold(ws.Cells[_currentRow, 1]);
            // Header styling covers 17 columns, matching the 17 cells each task row fills in
            // WriteTask.
            MakeHeaderCell(ws.Cells[_currentRow, 1, _currentRow, 17]);
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("id");
            ws.Column(column).Width = 5;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_parent_task");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_task");
            ws.Column(column).Width = 20;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("description");
            ws.Column(column).Width = 30;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("state");
            ws.Column(column).Width = 15;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("row");
            ws.Column(column).Width = 20;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_assignee");
            ws.Column(column).Width = 15;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_estimation");
            ws.Column(column).Width = 5;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_storypoints");
            ws.Column(column).Width = 5;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("BlockerPanel.Alert");
            ws.Column(column).Width = 15;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_hours");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_category");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("due_date");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("completed");
            ws.Column(column).Width = 5;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("start_date");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("end_date");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("CommentsPanel.Comments");
            ws.Column(column).Width = 50;
            column++;
        }

        /// <summary>
        /// Writes the headers of a activities report file
        /// </summary>
        /// <param name="ws">excel worksheat in which the headers are going to be written</param>
        private void WriteActivityHeaders(ExcelWorksheet ws)
		{
            int column = 1;
            // The header band spans 9 columns, matching the 9 cells WriteActivity fills and the
            // columns the totals formula reaches.
            MakeHeaderCell(ws.Cells[_currentRow, 1, _currentRow, 9]);
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_parent_task");
            ws.Column(column).Width = 30;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_task");
            ws.Column(column).Width = 35;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_assignee");
            ws.Column(column).Width = 25;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_parent_category");
            ws.Column(column).Width = 20;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_category");
            ws.Column(column).Width = 20;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("date");
            ws.Column(column).Width = 20;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_estimation");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_storypoints");
            ws.Column(column).Width = 10;
            column++;
            ws.Cells[_currentRow, column].Value = ResourceManager.Current.GetString("log_hours");
            ws.Column(column).Width = 10;
            _currentRow++;
		}

        #endregion

        #region Write content
        /// <summary>
        /// Writes the information of tracked actovities report file
        /// </summary>
        /// <param name="ws">excel worksheat in which the information is going to be written</param>
        /// <param name="activity">activity that is going to be written</param>
        private void WriteActivity(ExcelWorksheet ws, ExportableActivity activity)
		{
            MakeDataCell(ws.Cells[_currentRow, 1, _currentRow, 9]);
            int column = 1;
            WriteCell(ws, _currentRow, column, activity.ParentTaskName);
            column++;
            WriteCell(ws, _currentRow, column, activity.TaskName);
            column++;
            WriteCell(ws, _currentRow, column, activity.Username);
            column++;
            WriteCell(ws, _currentRow, column, activity.ParentCategoryName);
            column++;
            WriteCell(ws, _currentRow, column, activity.CategoryName);
            column++;
            WriteCell(ws, _currentRow, column, activity.Date);
            column++;
            WriteCell(ws, _currentRow, column, activity.Estimation);
            column++;
            WriteCell(ws, _currentRow, column, activity.Complexity);
            column++;
            // Converts seconds to hours rounded to one decimal. For example, 5400 seconds gives
            // 1.5, and 100 seconds gives 0.0.
            WriteCell(ws, _currentRow, column, Math.Round(activity.TrackedSeconds / 3600d, digits: 1));
            column++;
            _currentRow++;
		}

        /// <summary>
        /// Writes a board log into a board logs report file
        /// </summary>
        /// <param name="ws">excel worksheat in which the log is going to be written</param>
        /// <param name="log">log that is going to be written</param>
        /// <param name="maxHierarchyCount">max deep level of the hierarchy of items</param>
        private void WriteLog(ExcelWorksheet ws, BoardLog log, int maxHierarchyCount, int number)
        {
            // maxHierarchyCount + _columnCount covers number, category, one column per hierarchy
            // level, then state, changes and comments. For example, 3 levels give 8 bordered
            // columns.
            MakeDataCell(ws.Cells[_currentRow, 1, _currentRow, maxHierarchyCount + _columnCount]);
            int column = 1;
            // number is the zero-based loop index. The pre-increment shows a 1-based log number.
            WriteMergedCell(ws, _currentRow, column, (++number).ToString());
            column++;
            WriteMergedCell(ws, _currentRow, column, log.Category);
            column++;
            foreach (var item in log.Items)
            {
                WriteItemCell(ws, _currentRow, column, item);
                column++;
            }
            // Columns 1 and 2 hold the number and the category, and the item links use columns 3
            // to maxHierarchyCount + 2. State therefore always starts at maxHierarchyCount + 3,
            // even when this log has fewer items than the deepest one. The unused item cells are
            // left empty.
            column = maxHierarchyCount + 3;
            WriteMergedCell(ws, _currentRow, column, log.State);
            column++;
            WriteMergedCell(ws, _currentRow, column, log.Changes);
            column++;
            WriteMergedCell(ws, _currentRow, column, log.Comments);
            column++;
            _currentRow++;
        }
        private void WriteTask(ExcelWorksheet ws, SerializableTask task,SerializableTask parentTask)
        {
			int column = 1;
            MakeDataCell(ws.Cells[_currentRow, 1, _currentRow, 17]);
            // Subtask rows are shaded so they stand apart from top-level rows. A task's row comes
            // before all of its descendants (depth-first order).
            if (parentTask != null) SetColor(ws.Cells[_currentRow, 1, _currentRow, 17],Color.WhiteSmoke);
            WriteCell(ws, _currentRow, column, $"#{task.UserVisibleId}");
            column++;
            // The parent column shows the parent's visible id only for subtasks.
            WriteCell(ws, _currentRow, column, parentTask != null ? $"#{parentTask.UserVisibleId}" : "");
            column++;
            WriteCell(ws, _currentRow, column, task.Title);
            column++;
            WriteCell(ws, _currentRow, column, task.Description);
            column++;
            WriteCell(ws, _currentRow, column, task.State);
            column++;
            WriteCell(ws, _currentRow, column, task.Row);
            column++;
            WriteCell(ws, _currentRow, column, task.Assignee);
            column++;
            WriteCell(ws, _currentRow, column, task.Estimate != null ? task.Estimate.Value.ToString() : "");
            column++;
            WriteCell(ws, _currentRow, column, task.Complexity != null ? task.Complexity.Value.ToString() : "");
            column++;
            WriteCell(ws, _currentRow, column, task.Alert);
            column++;
            // Hours come straight from TotalHours without rounding, unlike the tracked-time
            // report.
            WriteCell(ws, _currentRow, column, task.TrackedTime.TotalHours);
            column++;
            WriteCell(ws, _currentRow, column, task.Category);
            column++;
            WriteCell(ws, _currentRow, column, task.DueDate != null ? task.DueDate.Value.ToShortDateString() : "");
            column++;
            // Completion is written as the text form of the bool, not as a spreadsheet boolean.
            WriteCell(ws, _currentRow, column, task.IsCompleted.ToString());
            column++;
            WriteCell(ws, _currentRow, column, task.StartDate != null ? task.StartDate.Value.ToShortDateString() : "");
            column++;
            WriteCell(ws, _currentRow, column, task.EndDate != null ? task.EndDate.Value.ToShortDateString() : "");
            column++;
            // All comments go into one cell, one comment per line, as "[timestamp] name: text".
            WriteCell(ws, _currentRow, column, task.Comments.Any() ? string.Join(Environment.NewLine, task.Comments.Select(c => $"[{c.TimeStamp}] {c.UserFullName}: {c.Text}")) : "");
            column++;
            _currentRow++;
            
            foreach (SerializableTask subTask in task.ChildTasks)
            {
                WriteTask(ws, subTask, task);
            }
        }
        #endregion

        #region Cells write

        /// <summary>
        /// Writes the link of an item
        /// </summary>
        /// <param name="ws">excel worksheat in which the item is going to be written</param>
        /// <param name="topRow">top row in which the item is going to be written</param>
        /// <param name="column">column in which the item is going to be written</param>
        /// <param name="item">item that is going to be written</param>
        private void WriteItemCell(ExcelWorksheet ws, int topRow, int column, ItemLog item)
        {
            // Builds a HYPERLINK formula with the link as target and "Id Name" as the displayed
            // text. Double quotes in the link and the name are doubled, because that is how a
            // quote is written inside an Excel formula string literal. A null link or name becomes
            // an empty part of the string.
            ws.Cells[topRow, column].Formula = "HYPERLINK(\"" + item.Link?.Replace("\"", "\"\"") + "\",\"" + item.Id + " " + item.Name?.Replace("\"", "\"\"") + "\")";
            ws.Cells[topRow, column].Style.WrapText = true;
        }

        /// <summary>
        /// Writes a cell with wrapped string content
        /// </summary>
        /// <param name="ws">excel worksheat in which the cell is going to be written</param>
        /// <param name="topRow">top row in which the cell is going to be written</param>
        /// <param name="column">column in which the cell is going to be written</param>
        /// <param name="value">value that is going to be written</param>
        private void WriteMergedCell(ExcelWorksheet ws, int topRow, int column,  string value)
        {
            // Despite its name, this overload merges nothing. It only writes a wrapped value into
            // a single cell.
            ws.Cells[topRow, column].Style.WrapText = true;
            ws.Cells[topRow, column].Value = value;
        }
        private void WriteMergedCell(ExcelWorksheet ws, int topRow, int column, int rowsToMerge, int columnsToMerge, string value)
        {
            // Merges topRow..topRow + rowsToMerge by column..column + columnsToMerge. Zero in
            // either direction keeps the merge to a single row or column. Value and wrap go on the
            // top-left cell, which is the one the merged area displays.
            ws.Cells[topRow, column, topRow + rowsToMerge, column + columnsToMerge].Merge = true;
            ws.Cells[topRow, column].Style.WrapText = true;
            ws.Cells[topRow, column].Value = value;
        }
        /// <summary>
        /// Writes a cell with string content
        /// </summary>
        /// <param name="ws">excel worksheat in which the cell is going to be written</param>
        /// <param name="topRow">top row in which the cell is going to be written</param>
        /// <param name="column">column in which the cell is going to be written</param>
        /// <param name="value">value that is going to be written</param>
        private void WriteCell(ExcelWorksheet ws, int topRow, int column, string value)
        {
            ws.Cells[topRow, column].Style.WrapText = true;
            ws.Cells[topRow, column].Value = value;
        }

        /// <summary>
        /// Writes a cell with int content
        /// </summary>
        /// <param name="ws">excel worksheat in which the cell is going to be written</param>
        /// <param name="topRow">top row in which the cell is going to be written</param>
        /// <param name="column">column in which the cell is going to be written</param>
        /// <param name="value">value that is going to be written</param>
        private void WriteCell(ExcelWorksheet ws, int topRow, int column, int value)
        {
            ws.Cells[topRow, column].Style.WrapText = true;
            ws.Cells[topRow, column].Value = value;
        }

        /// <summary>
        /// Writes a cell with double content
        /// </summary>
        /// <param name="ws">excel worksheat in which the cell is going to be written</param>
        /// <param name="topRow">top row in which the cell is going to be written</param>
        /// <param name="column">column in which the cell is going to be written</param>
        /// <param name="value">value that is going to be written</param>
        private void WriteCell(ExcelWorksheet ws, int topRow, int column, double value)
        {
            ws.Cells[topRow, column].Style.WrapText = true;
            ws.Cells[topRow, column].Value = value;
        }
        #endregion

        #region Cells style
        /// <summary>
        /// Makes a header cell
        /// </summary>
        /// <param name="cell">cell to modify its format</param>
        private void MakeHeaderCell(ExcelRange cell)
        {
            // Default header look is bold, bordered and centred, with black text on DeepSkyBlue.
            MakeHeaderCell(cell, Color.DeepSkyBlue, Color.Black);
        }

        /// <summary>
        /// Makes a header cell with a specific colors
        /// </summary>
        /// <param name="cell">cell to modify its format</param>
        /// <param name="background">background color for the cell</param>
        /// <param name="foreground">text color for the text in the cell</param>
        private void MakeHeaderCell(ExcelRange cell, Color background, Color foreground)
        {
            SetBold(cell);
            SetThinBorder(cell);
            SetColor(cell, background);
            SetTextColor(cell, foreground);
            cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
        }

        /// <summary>
        /// Makes a data cell
        /// </summary>
        /// <param name="cell">cell to modify its format</param>
		private void MakeDataCell(ExcelRange cell)
        {
            SetThinBorder(cell);
		}

        /// <summary>
        /// Set the thin border for a cell
        /// </summary>
        /// <param name="cell">cell to modify its format</param>
        private void SetThinBorder(ExcelRange cell)
        {
            cell.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            cell.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            cell.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            cell.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            cell.Style.Border.Bottom.Color.SetColor(Color.Black);
            cell.Style.Border.Top.Color.SetColor(Color.Black);
            cell.Style.Border.Left.Color.SetColor(Color.Black);
            cell.Style.Border.Right.Color.SetColor(Color.Black);
        }

        /// <summary>
        /// Sets the text of a cell bold
        /// </summary>
        /// <param name="cell">cell to modify</param>
        private void SetBold(ExcelRange cell)
        {
            cell.Style.Font.Bold = true;
        }

        /// <summary>
        /// Set the backgroup color of a cell
        /// </summary>
        /// <param name="cell">cell to modify</param>
        /// <param name="color">color that is going to be set</param>
        private void SetColor(ExcelRange cell, Color color)
        {
            // The fill colour takes effect only when the pattern is set to Solid first.
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(color);
        }

        /// <summary>
        /// Set the text color of a cell
        /// </summary>
        /// <param name="cell">cell to modify</param>
        /// <param name="color">color that is going to be set</param>
        private void SetTextColor(ExcelRange cell, Color color)
        {
            cell.Style.Font.Color.SetColor(color);
        }

        /// <summary>
        /// Set the text color for an hyper link
        /// </summary>
        /// <param name="cell">cell to modify</param>
        private void SetHyperLink(ExcelRange cell)
        {
            cell.Style.Font.Color.SetColor(Color.Blue);
            cell.Style.Font.UnderLine = true;
        }
        #endregion

        /// <summary>
        /// Writes the total line at the end of a tracked actity file
        /// </summary>
        /// <param name="ws">excel work sheat in which is going to be written</param>
        /// <param name="topRow">row in which is going to be written</param>
        private void WirteTrackedTimeForumula(ExcelWorksheet ws, int topRow)
        {
            MakeDataCell(ws.Cells[topRow, 6, topRow, 9]);
            // Only the story-point and hours totals are bold. The estimation total in column 7
            // keeps the normal weight.
            SetBold(ws.Cells[topRow, 8, topRow, 9]);
            ws.Cells[topRow, 6].Value = ResourceManager.Current.GetString("log_total");
            // Sums the rows from 2 up to the row above the total. Row 1 holds the headers, and
            // topRow is the first row after the last activity. For example, 3 activities fill rows
            // 2 to 4, so the totals go on row 5 as SUM(G2:G4). With no activities the range
            // becomes G2:G1.
            ws.Cells[topRow, 7].Formula = $"SUM(G2:G{(topRow - 1)})";
            ws.Cells[topRow, 8].Formula = $"SUM(H2:H{(topRow - 1)})";
            ws.Cells[topRow, 9].Formula = $"SUM(I2:I{(topRow - 1)})";
        }
    }
}
