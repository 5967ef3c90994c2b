/*
 * Exposes a WCF Data Services query as a read-only IRepository<T>. The query methods compose LINQ
 * onto the DataServiceQuery, so the client translates them into requests to the service. The write
 * and id-lookup members throw InvalidOperationException instead of touching data.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;

namespace Velrevio.Model.Data
{
    public class ServiceRepository<T> : IRepository<T> where T : class
    {
        private DataServiceQuery<T> _objectSet;

        public ServiceRepository(DataServiceQuery<T> objectSet)
        {
            _objectSet = objectSet;
        }

        /// <summary>
        /// Returned as is, so further LINQ operators from callers are sent to the service rather
        /// than run locally.
        /// </summary>
        public IQueryable<T> AsQueryable()
        {
            return _objectSet;
        }

        public IEnumerable<T> GetAll()
        {
            // ToList executes the request at once and returns a materialized list.
            return _objectSet.ToList<T>();
        }

        public IEnumerable<T> Find(Expression<Func<T, bool>> where)
        {
            // Deferred: nothing is fetched until the result is enumerated.
            return _objectSet.Where(where);
        }

        public T Single(Expression<Func<T, bool>> where)
        {
            T result;
            try
            {
                result = _objectSet.Single(where);
            }
            catch(Exception e)
            {
                throw new InvalidOperationException(string.Format("{0} not found, query: {1}", typeof(T), where), e);
            }
            return result;
        }

        public T FirstOrDefault(Expression<Func<T, bool>> where)
        {
            return _objectSet.First(where);
        }


        /// <summary>
        /// Writes are not supported through this repository; each member from here on throws
        /// without a message.
        /// </summary>
        public void Delete(T entity)
        {
            throw new InvalidOperationException();
        }


        public void Add(T entity)
        {
            throw new InvalidOperationException();
        }


        public void Attach(T entity)
        {
            throw new InvalidOperationException();
        }


        public T Exact(Guid id)
        {
            throw new InvalidOperationException();
        }


        public T ExactOrNull(Guid id)
        {
            throw new InvalidOperationException();
        }
    }
}
