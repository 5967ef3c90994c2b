using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.Model.Entities;

namespace Velrevio.Dialogs.BoardLogsDialog
{
    /// <summary>
    /// Shows a board's logs (the board module's change log report) in the top layer until closed.
    /// </summary>
    public class BoardLogsDialogController
    {
        private const string DIALOG_REGION = "TopLayerRegion";
        private readonly IRegionService regionService;
        private BoardLogsDialogView view;

        public BoardLogsDialogController(IRegionService regionService)
        {
            this.regionService = regionService;
        }

        public void ShowDialog(Guid boardId, List<BoardLog> logs, IVelrevioWorkspaceContext context)
        {
            view = new BoardLogsDialogView();
            var viewModel = new BoardLogsDialogViewModel
            {
                Logs = logs ?? new List<BoardLog>(),
                CloseCommand = new DelegateCommand(() => regionService.DeactivateView(view, DIALOG_REGION))
            };
            regionService.ActivateView(view, DIALOG_REGION, viewModel);
        }
    }

    public class BoardLogsDialogViewModel : ViewModel
    {
        public List<BoardLog> Logs { get; set; }
        public ICommand CloseCommand { get; set; }
    }
}
