/*
 * Binding state of the item type picker; SelectTaskTypeController fills ConfigTypes and both
 * commands before the dialog is shown.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Velrevio.Common;
using Velrevio.TFS.Config;

namespace Velrevio.TFS.SelectTaskType
{
    public class SelectTaskTypeViewModel : ViewModel
    {
        private ConfigItem selectedType;

        public List<ConfigItem> ConfigTypes { get; set; }

        public ConfigItem SelectedType
        {
            get { return selectedType; }
            set
            {
                selectedType = value;
                OnPropertyChanged("SelectedType");
                // Makes WPF re-run can-execute checks, so Accept, which is enabled only while
                // SelectedType is set, follows the selection.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public ICommand AcceptCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
