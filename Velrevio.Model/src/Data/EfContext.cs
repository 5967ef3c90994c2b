/*
 * Backs the store with an Entity Framework ObjectContext. GetRepository wraps an ObjectSet for the
 * requested type in an EfRepository, which forwards queries and change tracking to that set, and
 * SaveChanges on the context writes all tracked changes together. Exact and ExactOrNull build an
 * Id-equality expression at run time so EF can translate it to a store query, and Single rewraps
 * any failure with the type and the query text.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// The local store: an Entity Framework ObjectContext over the configured connection (the
    /// GaldetorContainer model); each repository is the ObjectSet of its entity set.
    /// </summary>
    public class EfContext : ObjectContext, IObjectContext
    {
        private readonly IObjectContextConfiguration configuration;

        public EfContext(IObjectContextConfiguration configuration)
            : base(configuration.ConnectionString, configuration.DefaultContainerName)
        {
            this.configuration = configuration;
            // Lets navigation properties be loaded from the store when they are first read while
            // the context is alive.
            ContextOptions.LazyLoadingEnabled = true;
        }

        public IRepository<T> GetRepository<T>() where T : class
        {
            string name;
            // A registered entity set name wins; otherwise the default set for T is used, which EF
            // rejects when T maps to no set or to several. Each call makes a new repository, but
            // they all share this context's tracking.
            return new EfRepository<T>(configuration.Repositories.TryGetValue(typeof(T), out name) ? CreateObjectSet<T>(name) : CreateObjectSet<T>());
        }

        /// <summary>
        /// Implemented explicitly to meet the interface's void SaveChanges; the count of written
        /// entries is dropped.
        /// </summary>
        void IObjectContext.SaveChanges()
        {
            SaveChanges();
        }

        public string WorkspaceUrl
        {
            get { throw new NotSupportedException("EF context does not have workspaceUrl"); }
        }
    }

    /// <summary>
    /// Repository over an ObjectSet; AsQueryable hands out the ObjectSet itself (the queries use
    /// Include on it). Exact/ExactOrNull look the entity up by its Id property.
    /// </summary>
    public class EfRepository<T> : IRepository<T> where T : class
    {
        private readonly ObjectSet<T> objectSet;

        public EfRepository(ObjectSet<T> objectSet)
        {
            this.objectSet = objectSet;
        }

        public IQueryable<T> AsQueryable() { return objectSet; }
        public IEnumerable<T> GetAll() { return objectSet.ToList(); }
        public IEnumerable<T> Find(Expression<Func<T, bool>> where) { return objectSet.Where(where); }
        public T FirstOrDefault(Expression<Func<T, bool>> where) { return objectSet.FirstOrDefault(where); }
        public void Delete(T entity) { objectSet.DeleteObject(entity); }
        public void Add(T entity) { objectSet.AddObject(entity); }
        public void Attach(T entity) { objectSet.Attach(entity); }
        public T Exact(Guid id) { return Single(HasId(id)); }
        public T ExactOrNull(Guid id) { return objectSet.FirstOrDefault(HasId(id)); }

        public T Single(Expression<Func<T, bool>> where)
        {
            try
            {
                return objectSet.Single(where);
            }
            catch (Exception e)
            {
                // Every failure ends up here as an InvalidOperationException with the original as
                // its inner exception: no match, several matches or a store error.
                throw new InvalidOperationException(string.Format("{0} not found, query: {1}", typeof(T), where), e);
            }
        }

        private static Expression<Func<T, bool>> HasId(Guid id)
        {
            var entity = Expression.Parameter(typeof(T), "e");
            // Builds e => e.Id == id. T must have a property named Id of type Guid; otherwise
            // building the expression throws.
            return Expression.Lambda<Func<T, bool>>(Expression.Equal(Expression.Property(entity, "Id"), Expression.Constant(id)), entity);
        }
    }
}
