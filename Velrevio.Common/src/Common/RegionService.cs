using System;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Velrevio.Common
{
    /// <summary>
    /// Shows views in the Prism regions: a view is added to its region on activation and taken out
    /// of it on deactivation.
    /// </summary>
    public class RegionService : IRegionService
    {
        private readonly IRegionManager regionManager;

        public RegionService(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public object ActivateView(object view, string regionName, object viewModel = null)
        {
            if (viewModel != null && view is FrameworkElement element)
                element.DataContext = viewModel;
            var region = regionManager.Regions[regionName];
            if (!region.Views.Contains(view))
                region.Add(view);
            region.Activate(view);
            return view;
        }

        public void DeactivateView(object view, string regionName)
        {
            var region = regionManager.Regions[regionName];
            if (view != null && region.Views.Contains(view))
                region.Remove(view);
        }
    }

    /// <summary>
    /// Builds a view through the container and gives it its view model as data context.
    /// </summary>
    public class ViewFactory : IViewFactory
    {
        private readonly IUnityContainer container;

        public ViewFactory(IUnityContainer container)
        {
            this.container = container;
        }

        public TView ResolveView<TView, TViewModel>(Func<TViewModel> viewModel)
        {
            var view = container.Resolve<TView>();
            if (view is FrameworkElement element)
                element.DataContext = viewModel();
            return view;
        }
    }
}
