/*
 * Shows dialogs by placing a view and its view model into a shared region and removing it again
 * when the user accepts or cancels, then invoking the caller's callback.
 */
using System;
using System.Text;
using System.Windows;
using Velrevio.Common;
using Velrevio.Dialogs.InputBoxDialog;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common.Localization;
using Velrevio.Dialogs.TrackerEditDialog;

namespace Velrevio.Dialogs
{
    public class DialogController
    {
        private readonly IRegionService regionService;

        /// <summary>
        /// Name of the region both dialogs are activated in and deactivated from.
        /// </summary>
        private const string DIALOG_REGION = "LoaderRegion";

        public DialogController(IRegionService regionService)
        {
            this.regionService = regionService;
        }

        public void ShowCategoryNameDialog(string defaultName, Action<string> OkAction, Action CancelAction)
        {
            InputBoxDialogView categoryNameDialog = new InputBoxDialogView();

            InputBoxDialogViewModel viewModel = new InputBoxDialogViewModel();
            viewModel.Value = defaultName;
            viewModel.Prompt = ResourceManager.Current.GetString("DialogController.CategoryName");
            // The lambda reads viewModel.Value when the command runs, so the callback receives the
            // text as edited, not defaultName.
            viewModel.AcceptCommand = new DelegateCommand(() => DeactiveView(categoryNameDialog, viewModel.Value, OkAction));
            viewModel.CancelCommand = new DelegateCommand(() => DeactiveView(categoryNameDialog, CancelAction));

            categoryNameDialog.DataContext = viewModel;

            regionService.ActivateView(categoryNameDialog, DIALOG_REGION);
        }

        public void ShowTrackerEditDialog(DateTime startTime, TimeSpan duration, Action<TrackerEditDialogViewModel> OkAction)
        {
            TrackerEditDialogView view = new TrackerEditDialogView();
            TrackerEditDialogViewModel viewModel = new TrackerEditDialogViewModel();
            // The view leaves the region before OkAction runs; OkAction may be null here and
            // otherwise receives the whole view model.
            viewModel.AcceptCommand = new DelegateCommand(() => {
                regionService.DeactivateView(view, DIALOG_REGION);
                if (OkAction != null)
                    OkAction(viewModel);
            });
            // Cancel only removes the view; passing null skips the callback.
            viewModel.CancelCommand = new DelegateCommand(() => DeactiveView(view, null));
            viewModel.StartTime = startTime;
            viewModel.Duration = duration;
            view.DataContext = viewModel;

            regionService.ActivateView(view, DIALOG_REGION);
        }

        /// <summary>
        /// Removes the view, then passes the entered text to OkAction, which is called without a
        /// null check.
        /// </summary>
        private void DeactiveView(object view, string actionArgs, Action<string> OkAction)
        {
            regionService.DeactivateView(view, DIALOG_REGION);
            OkAction(actionArgs);
        }

        private void DeactiveView(object view, Action CancelAction)
        {
            regionService.DeactivateView(view, DIALOG_REGION);
            if (CancelAction != null)
                CancelAction();
        }
    }
}
