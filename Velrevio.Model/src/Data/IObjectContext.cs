/*
 * Unit-of-work contract that hands out per-type repositories, commits through SaveChanges and is
 * disposable, plus a provider that queries and transforms logged activities.
 */
using Velrevio.Model.Commands;
using System;
using System.Collections.Generic;

namespace Velrevio.Model.Data {
    public interface IObjectContext : IDisposable {
        IRepository<T> GetRepository<T>() where T : class;
        void SaveChanges();

        string WorkspaceUrl { get; }
    }

    public interface ITrackedTimeProvider {
        IEnumerable<LoggedActivity> Find(System.Linq.Expressions.Expression<Func<LoggedActivity, bool>> where);
        IEnumerable<LoggedActivity> GetAll();
        IEnumerable<LoggedActivity> Apply(IEnumerable<LoggedActivity> activities);
        LoggedActivity Amplify(LoggedActivity activity);
    }
}
