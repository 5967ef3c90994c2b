/*
 * Holds add-task and drop-task commands as settable properties for a view to bind.
 */
using Velrevio.Common;
using Velrevio.Nui;
using System.Windows;
using System.Windows.Input;

namespace Velrevio.Schedule
{
    public class ScheduleAddTaskVM
    {   
        public ICommand AddTaskCommand { get; set; }
        public ICommand DropTaskCommand { get; set; }
    }
}
