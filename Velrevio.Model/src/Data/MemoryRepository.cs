/*
 * Implements IRepository<T> over an in-process dictionary keyed by Guid, using a key getter
 * supplied by the owner to derive each entity's key. Queries run as LINQ to objects over the
 * dictionary's Values. Lookups that fail are logged through ClientExceptionLogger before being
 * rethrown or turned into null.
 */
using Velrevio.Model.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;

namespace Velrevio.Model.Data
{
    public class MemoryRepository<T> : ObservableConcurrentDictionary<Guid, T>, IRepository<T> where T : class
    {
        /// <summary>
        /// Applied by Add, Attach and Delete to turn an entity into its dictionary key.
        /// </summary>
        private Func<T, Guid> _keyGetter;

        public MemoryRepository(Func<T, Guid> keyGetter)
        {
            _keyGetter = keyGetter;
        }

        public IQueryable<T> AsQueryable()
        {
            return Values.AsQueryable<T>();
        }

        public IEnumerable<T> GetAll()
        {
            return Values;
        }

        public IEnumerable<T> Find(Expression<Func<T, bool>> where)
        {
            return Values.AsQueryable<T>().Where(where);
        }

        public T Single(Expression<Func<T, bool>> where)
        {
            T result;
            try
            {
                // Single throws when no entity or more than one entity matches; both cases are
                // logged and rethrown as InvalidOperationException carrying the query text and the
                // original exception.
                result = Values.AsQueryable<T>().Single(where);
            }
            catch(Exception e)
            {
                var paramsStr = where != null && where.Parameters != null ? string.Join(";", where.Parameters.Select(p => p.ToString())) : "No params";
                var details = string.Format("{0} not found, query: {1}, {2}, params: {3}", typeof(T), where, where.Body,paramsStr);
                Common.Utils.ClientExceptionLogger.LogError(e, details);
                throw new InvalidOperationException(details, e);
            }
            return result;
        }

        public T FirstOrDefault(Expression<Func<T, bool>> where)
        {
            T result;
            try
            {
                // Any exception from First, including the one for no match, ends in the catch
                // block and yields null.
                result = Values.AsQueryable<T>().First(where);
            }
            catch (Exception exception)
            {
                var argStr = string.Empty;
                // Building the argument text is best effort; if GetExpressionArgs fails, the log
                // entry just has an empty parameter list.
                try
                {
                    argStr = string.Join(";", where.GetExpressionArgs().Select(p => p.Key + " = " + p.Value.ToString()));
                }
                catch { }
                var details = string.Format("{0} cannot select first member: {1}, parameters: {2}", typeof(T).Name, where.Body.ToString(), argStr);
                Common.Utils.ClientExceptionLogger.LogError(exception, details);
                return default(T);
            }
            return result;
        }        

        public void Delete(T entity)
        {
            Remove(_keyGetter(entity));
        }

        public void Attach(T entity)
        {
            // Attach and Add both insert under the key from _keyGetter, so they behave the same
            // here.
            Add(_keyGetter(entity), entity);
        }

        public void Add(T item)
        {
            Add(_keyGetter(item), item);
        }


        public T Exact(Guid id)
        {
            T result;
            try
            {
                result = this[id];
            }
            catch(Exception exception)
            {
                var details = string.Format("{0} cannot select exact member: {1}", typeof(T), id);
                Common.Utils.ClientExceptionLogger.LogError(exception, details);
                throw new InvalidOperationException(details, exception);          
            }
            return result;
        }

        /// <summary>
        /// Checks ContainsKey before using the indexer, so an unknown id returns null without
        /// logging, unlike Exact.
        /// </summary>
        public T ExactOrNull(Guid id)
        {
            if (ContainsKey(id))
                return this[id];

            return null;
        }
    }
}
