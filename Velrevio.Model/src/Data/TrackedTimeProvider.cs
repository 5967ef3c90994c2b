/*
 * Reads logged activities through the repository and returns copies whose Duration is scaled by
 * the effort factor of the user who logged them. The factors come from a per-user map built once
 * from the workspace's members. Find, GetAll and Apply are lazy iterators that pass each activity
 * through Amplify.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// Provides LoggedActivity with effortFactor applied to duration of the logged activity
    /// </summary>
    public class TrackedTimeProvider : ITrackedTimeProvider
    {
        IRepository<LoggedActivity> _loggedActivityRepository;
        IVelrevioWorkspaceContext _workspaceContext;
        Dictionary<Guid, double> _userEffortFactorMap;

        public TrackedTimeProvider(IRepository<LoggedActivity> loggedActivitiesRepo, IVelrevioWorkspaceContext workspaceContext)
        {
            _loggedActivityRepository = loggedActivitiesRepo;
            _workspaceContext = workspaceContext;

            _userEffortFactorMap = new Dictionary<Guid, double>();
            // An EffortFactor of 0 is treated as 1; a user id listed twice makes Dictionary.Add
            // throw, and later membership changes are not seen by this instance.
            foreach (var member in workspaceContext.Workspace.Members) _userEffortFactorMap.Add(member.UserId, member.EffortFactor==0 ? 1 : member.EffortFactor );
        }

        public IEnumerable<LoggedActivity> Find(System.Linq.Expressions.Expression<Func<LoggedActivity, bool>> where)
        {
            foreach (LoggedActivity activity in _loggedActivityRepository.AsQueryable().Where(where))
                yield return Amplify(activity);
        }

        public IEnumerable<LoggedActivity> GetAll()
        {
            foreach (LoggedActivity activity in _loggedActivityRepository.AsQueryable())
                yield return Amplify(activity);
        }

        public IEnumerable<LoggedActivity> Apply(IEnumerable<LoggedActivity> activities)
        {
            foreach (LoggedActivity activity in activities)
                yield return Amplify(activity);
        }

        public LoggedActivity Amplify(LoggedActivity activity)
        {
            // Scaling a copy leaves the activity held by the repository unchanged.
            LoggedActivity la = ModelCopy.ShallowCopyLoggedActivity(activity);
            // The cast truncates: Duration 25 with factor 1.5 gives 37.5, stored as 37; a UserId
            // missing from the map throws KeyNotFoundException.
            la.Duration = (int)(la.Duration * _userEffortFactorMap[la.UserId]);
            return la;
        }
    }
}
