using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.ImportExport;
using Velrevio.ImportExport.IOSources;
using Velrevio.Model;
using Velrevio.Model.Entities;

namespace Velrevio.Dialogs.BoardLogsDialog
{
    /// <summary>
    /// Shows a board's logs (the board module's change log report) in the top layer until closed,
    /// and exports them to an Excel or a text file the user picks.
    /// </summary>
    public class BoardLogsDialogController
    {
        private const string DIALOG_REGION = "TopLayerRegion";
        private readonly IRegionService regionService;
        private readonly ExportWizzardController exportController;
        private BoardLogsDialogView view;

        public BoardLogsDialogController(IRegionService regionService, ExportWizzardController exportController)
        {
            this.regionService = regionService;
            this.exportController = exportController;
        }

        public void ShowDialog(Guid boardId, List<BoardLog> logs, IVelrevioWorkspaceContext context)
        {
            view = new BoardLogsDialogView();
            var viewModel = new BoardLogsDialogViewModel
            {
                Logs = logs ?? new List<BoardLog>(),
                CloseCommand = new DelegateCommand(() => regionService.DeactivateView(view, DIALOG_REGION))
            };
            // The Excel export needs at least one log to size its item columns by.
            viewModel.ExportXlsxCommand = new DelegateCommand(() => exportController.ExportBoardLogs(viewModel.Logs), () => viewModel.Logs.Count > 0);
            viewModel.ExportTxtCommand = new DelegateCommand(() => ExportText(viewModel.Logs));
            regionService.ActivateView(view, DIALOG_REGION, viewModel);
        }

        /// <summary>
        /// Writes the logs as the dialog shows them, one block per task, to the file the user picks.
        /// </summary>
        private void ExportText(List<BoardLog> logs)
        {
            var dialog = new SaveFileDialog { Filter = "Text document (*.txt)|*.txt",
                FileName = $"{ResourceManager.Current.GetString("changelog")} {DateTime.Now:yyyy-MM-dd}" };
            if (dialog.ShowDialog() != true) return;
            var text = string.Join(Environment.NewLine, logs.Select(l => string.Join(Environment.NewLine,
                l.Category, l.Structure, string.Join(" / ", l.Items.Select(i => i.Id + " " + i.Name)), l.State, l.Changes, l.Comments)));
            var exception = new TXTSource().ExportBoardLogs(dialog.FileName, text).Exception;
            if (exception != null)
                throw exception;
        }
    }

    public class BoardLogsDialogViewModel : ViewModel
    {
        public List<BoardLog> Logs { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand ExportXlsxCommand { get; set; }
        public ICommand ExportTxtCommand { get; set; }
    }
}
