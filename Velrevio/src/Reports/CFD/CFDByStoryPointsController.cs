/*
 * Sets up a CFD controller with estimation mode off, passing every dependency unchanged to the
 * base constructor.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.Reports.CFD
{
    public class CFDByStoryPointsController : CFDControllerBase
    {
        public CFDByStoryPointsController(IUnityContainer unity, IEventAggregator eventAggregator, Common.IRegionService regionService, StatisticsController statisticsController)
          : base(unity, eventAggregator, regionService, statisticsController)
        {
            // No GetEffortUntilMoved override here, so the base class calculation applies.
            IsEstimationMode = false;
        }
    }
}
