/*
 * Shows, closes and exports a chart built from a workspace context, a board, filter settings and
 * chosen row and category ids.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Velrevio.Model;

namespace Velrevio.Reports
{
    public interface IReportController
    {
        void ShowChart(IVelrevioWorkspaceContext context, Guid currentBoardId, ReportFilterViewModel reportFilterVM, IEnumerable<Guid> rowIds, List<Guid> categoryIds);
        void CloseChart();
        void ExportToExcel();
        UserControl GetView();
    }
}
