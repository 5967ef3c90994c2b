using System;
using System.Globalization;
using System.Linq;

namespace Velrevio.TFS
{
    /// <summary>
    /// Sync ID strings are lists of name=value pairs ending in ';', for example
    /// "SourceId=12;ConfigKey=A;".
    /// </summary>
    public static class SyncHelpers
    {
        /// <summary>
        /// These texts are the keys inside sync ID strings. Changing one stops strings built with
        /// the old text from matching.
        /// </summary>
        public const string SourceId = "SourceId";
        public const string ConfigKey = "ConfigKey";
        public const string CategoryPath = "AreaPath";

        public const string IsEditable = "IsEditable";

        public const string ChildAssociationValue = "ChildAssociationValue";
        public const string ParentAssociationValue = "ParentAssociationValue";

        /// <summary>
        /// Extract a synchonization parameter from the synchronization ID string
        /// </summary>
        /// <typeparam name="T">The expected parameter type</typeparam>
        /// <param name="syncId">The syncronizationID string to extract the parameter from</param>
        /// <param name="parameterName">The parameter name</param>
        /// <returns>The parameter's value</returns>
        public static T GetSyncParameter<T>(this string syncId, string parameterName)
        {
            // Converts with the invariant culture. A missing parameter gives null, which
            // ChangeType cannot convert to a value type, so for example int throws.
            return (T)Convert.ChangeType(GetSyncParameter(syncId, parameterName), typeof(T), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Extract a synchonization parameter from the synchronization ID string
        /// </summary>
        /// <param name="syncId">The syncronizationID string to extract the parameter from</param>
        /// <param name="parameterName">The parameter name</param>
        /// <returns>The parameter's value</returns>
        public static string GetSyncParameter(this string syncId, string parameterName)
        {
            // Null or empty input means there are no parameters, so the result is null.
            if (string.IsNullOrEmpty(syncId))
                return null;

            string[] parameters = syncId.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string param in parameters)
            {
                if (param.StartsWith(parameterName))
                {
                    // Skips the name and its '='. For example, "ConfigKey=A" with "ConfigKey"
                    // gives "A".
                    return param.Substring(parameterName.Length + 1);
                }
            }

            return null;
        }

        /// <summary>
        /// Set a synchonization parameter in the synchronization ID string
        /// </summary>
        /// <param name="parameters">The input string</param>
        /// <param name="paramName">The parameter name</param>
        /// <param name="value">The new parameter value</param>
        /// <returns>The updated string</returns>
        public static string SetSyncParameter(string parameters,  string paramName, string value)
        {
            // An existing entry is swapped in place by replacing the exact "name=old;" text.
            // Otherwise "name=value;" is appended, and a null input yields just the new pair.
            string oldValue = GetSyncParameter(parameters, paramName);
            string newValue = $@"{paramName}={value};";
            if(oldValue != null)
            {
                string oldValueString = $@"{paramName}={oldValue};";
                return parameters.Replace(oldValueString, newValue);
            }
            else
                return parameters + newValue;
        }
    }
}
