using Microsoft.Practices.Unity;
using Velrevio.Common;
using Velrevio.Common.ModularDialog;
using Velrevio.TFS.Events;

namespace Velrevio.TFS.SelectTaskType
{
    /// <summary>
    /// Answers SelectTaskTypeEvent, which the integration publishes when a new card could be of
    /// several configured types: the user picks one (ConfigKey) or cancels (ConfigKey stays empty).
    /// </summary>
    public class SelectTaskTypeController : ModularDialogController<SelectTaskTypeDialog, SelectTaskTypeViewModel>
    {
        private SelectTaskTypeEventArgs args;

        public SelectTaskTypeController(IUnityContainer container) : base(container)
        {
        }

        public void Initialize()
        {
            eventAggregator.GetEvent<SelectTaskTypeEvent>().Subscribe(OnSelectTaskType, true);
        }

        private void OnSelectTaskType(SelectTaskTypeEventArgs args)
        {
            this.args = args;
            ShowDialog();
        }

        protected override void InitializeViewModel()
        {
            viewModel.ConfigTypes = args.ConfigTypes;
            viewModel.AcceptCommand = new Command<object>(o => { args.ConfigKey = viewModel.SelectedType.Key; CloseDialog(); }, o => viewModel.SelectedType != null);
            viewModel.CancelCommand = new Command<object>(o => { args.IsCanceled = true; CloseDialog(); });
        }
    }
}
