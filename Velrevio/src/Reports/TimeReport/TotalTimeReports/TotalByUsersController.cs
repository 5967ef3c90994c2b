/*
 * Fills a total-time grid with one column per workspace member, ordered by first name.
 * BuildHeaders adds the display names and stores the user ids in the same order, so column index i
 * maps to _userIds[i]. BuildCell reads _userIds, so the headers have to be built first.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.GridViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.TimeReport.TotalTimeReports
{
    public class TotalByUsersController : TotalTimeControllerBase
    {
        private List<Guid> _userIds;

        public TotalByUsersController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) :
             base(unity, eventAggregator, regionService, statisticsController)
        {
            _reportTitle = ResourceManager.Current.GetString("total_time_by_users");
        }

        protected override void BuildCell(Task task, GridRowVM<TimeSpan> row, int index, IEnumerable<LoggedActivity> activities)
        {
            // Sums, in seconds, the durations of every passed activity whose UserId matches the
            // column's user. Unlike the months report, it does not test the task id itself.
            row.Cells.Add(new GridCellVM<TimeSpan>(TimeSpan.FromSeconds(activities.Where(l => l.UserId.Equals(_userIds[index])).Sum(l => l.Duration))));
        }

        protected override void BuildHeaders(DateTime startDate, DateTime endDate)
        {
            foreach (var member in _context.Workspace.Members.OrderBy(m => m.User.Firstname))
                ViewModel.Headers.Add(new GridCellVM<string>(member.User.Firstname + " " + member.User.Lastname));

            // This uses the same ordering as the header loop, so each id lines up with its header.
            // Activities by users who are not workspace members get no column.
            _userIds = _context.Workspace.Members.OrderBy(m => m.User.Firstname).Select(m => m.UserId).ToList();
        }
    }
}
