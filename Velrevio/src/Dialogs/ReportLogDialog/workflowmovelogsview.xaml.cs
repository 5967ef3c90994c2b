/*
 * Code-behind for the move-log dialog view, plus the plain data object it binds to. The data
 * object raises no change notifications, so values set after it becomes the data context are not
 * picked up by bindings.
 */
using Velrevio.Common;
using Velrevio.ImportExport.ViewModels;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Velrevio.Dialogs.ReportLogDialog
{
    /// <summary>
    /// Interaction logic for WorkflowMovelogsView.xaml
    /// </summary>
    public partial class WorkflowMovelogsView : UserControl
{

        public WorkflowMovelogsView()
        {
            InitializeComponent();
            

        }

    }

    public class WorkflowMoveLogsVM
    {
        public List<TaskVM> Tasks { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public ICommand CloseCommand { get; set; }
    }
}
