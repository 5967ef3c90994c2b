using System;

namespace Velrevio.Common
{
    /// <summary>
    /// Shows and hides views in the named regions of the shell.
    /// </summary>
    public interface IRegionService
    {
        /// <summary>Adds the view to the region (with the view model as its data context, when given), activates it and returns it.</summary>
        object ActivateView(object view, string regionName, object viewModel = null);

        void DeactivateView(object view, string regionName);
    }

    /// <summary>
    /// Builds a view with its view model as data context.
    /// </summary>
    public interface IViewFactory
    {
        TView ResolveView<TView, TViewModel>(Func<TViewModel> viewModel);
    }
}
