/*
 * Settings for an object context: connection and container names, plus registries of entity types
 * and named repositories filled by the generic Register methods.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Model.Data {
    public interface IObjectContextConfiguration {
        string ConnectionString { get; set; }
        string DefaultContainerName { get; set; }
        IEnumerable<Type> EntityTypes { get; }
        IDictionary<Type, string> Repositories { get; }
        void RegisterEntityType<T>() where T : class;
        void RegisterRepository<T>(string name) where T : class;
    }
}
