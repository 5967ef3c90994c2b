/*
 * Burndown controller that runs the shared base logic with estimation mode switched off and adds
 * nothing of its own.
 */
using Velrevio.Common;
using Velrevio.Communications;
using Velrevio.Model;
using Velrevio.Reports.BurnDownChart.Models;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.Reports.Burndowns
{
    public class BurndownByStoryPointsController : BurndownControllerBase
    {
        public BurndownByStoryPointsController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            IsEstimationMode = false;
        }


    }
}
