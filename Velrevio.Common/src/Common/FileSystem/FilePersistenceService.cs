/*
 * Persists values as JSON text, one file per key, inside the persistence folder. WriteValue
 * serializes with Json.NET and overwrites the file. ReadValue returns default(T) when the file is
 * missing or its contents fail to deserialize.
 */
using System;
using System.IO;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.Utils;
using Newtonsoft.Json;

namespace Velrevio.Common.FileSystem
{
    public class FilePersistenceService : IPersistenceService
    {
        public void WriteValue(string key, object value)
        {
            var filePath = GetPath(key);
            var valueString = JsonConvert.SerializeObject(value);
            // Replaces any previous file for the same key in full.
            File.WriteAllText(filePath, valueString);
        }
        public T ReadValue<T>(string key)
        {
            var path = GetPath(key);
            if (!File.Exists(path))
            {
                // A key that was never written yields null, zero or false rather than an
                // exception.
                return default;
            }

            var value = File.ReadAllText(path);
            var result = default(T);
            try
            {
                result = JsonConvert.DeserializeObject<T>(value);
            }
            catch (Exception ex)
            {
                // A deserialization failure is logged along with the raw text, and the method then
                // falls through to return default(T).
                ClientExceptionLogger.LogError(ex, "Failed to read persisted value: " + typeof(T).FullName + ", value: " + value);
            }

            return result;
        }

        private string GetPath(string key)
        {
            // The key becomes the file name, so "layout" maps to PersistenceFolder\layout.state.
            // Reading PersistenceFolder also creates that folder if it is missing.
            return Path.Combine(VelrevioFileSystem.PersistenceFolder, $"{key}.state");
        }
    }
}
