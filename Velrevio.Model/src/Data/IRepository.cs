/*
 * Generic data-access contract offering queryable access, lookups by predicate or Guid, and add,
 * attach and delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Model.Data {
    public interface IRepository<T> where T : class {
        IQueryable<T> AsQueryable();
        IEnumerable<T> GetAll();
        /// <summary>
        /// Predicates are expression trees, so a provider can translate them rather than run them
        /// in memory.
        /// </summary>
        IEnumerable<T> Find(System.Linq.Expressions.Expression<Func<T, bool>> where);
        T Single(System.Linq.Expressions.Expression<Func<T, bool>> where);
        T FirstOrDefault(System.Linq.Expressions.Expression<Func<T, bool>> where);
        T Exact(Guid id);
        T ExactOrNull(Guid id);
        void Delete(T entity);
        void Add(T entity);
        void Attach(T entity);
    }
}
