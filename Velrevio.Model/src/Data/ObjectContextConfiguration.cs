using System;
using System.Collections.Generic;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// What the stores are built from: the connection string, the EF container, the entity types
    /// and the entity set name of each type.
    /// </summary>
    public class ObjectContextConfiguration : IObjectContextConfiguration
    {
        private readonly List<Type> entityTypes = new List<Type>();
        private readonly Dictionary<Type, string> repositories = new Dictionary<Type, string>();

        public string ConnectionString { get; set; }
        public string DefaultContainerName { get; set; }
        public IEnumerable<Type> EntityTypes { get { return entityTypes; } }
        public IDictionary<Type, string> Repositories { get { return repositories; } }

        public void RegisterEntityType<T>() where T : class
        {
            if (!entityTypes.Contains(typeof(T)))
                entityTypes.Add(typeof(T));
        }

        public void RegisterRepository<T>(string name) where T : class
        {
            repositories[typeof(T)] = name;
        }
    }
}
