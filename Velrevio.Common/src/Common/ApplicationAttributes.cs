/*
 * Reads descriptive metadata from the entry assembly's attributes and version for display,
 * returning an empty string whenever a value cannot be read.
 */
using System;
using System.Reflection;

namespace Velrevio.Common
{
    public static class ApplicationAttributes
    {
        public static string Title
        {
            get { return ExtractAssemblyAttribute<AssemblyTitleAttribute>(a => a.Title); }
        }

        public static string CompanyName
        {
            get { return ExtractAssemblyAttribute<AssemblyCompanyAttribute>(a => a.Company); }
        }

        public static string Copyright
        {
            get { return ExtractAssemblyAttribute<AssemblyCopyrightAttribute>(a => a.Copyright); }
        }

        public static string ProductName
        {
            get { return ExtractAssemblyAttribute<AssemblyProductAttribute>(a => a.Product); }
        }

        public static string Version
        {
            get { return ExtractAssemblyVersion(); }
        }

        /// <summary>
        /// Looks up attribute T on the entry assembly (not inherited) and projects it with fn; an
        /// empty string comes back when there is no entry assembly, when T is absent or present
        /// more than once, or when any step throws.
        /// </summary>
        private static string ExtractAssemblyAttribute<T>(Func<T, string> fn) where T : class
        {
            try
            {
                Assembly ea = Assembly.GetEntryAssembly();
                if (ea != null)
                {
                    object[] attributeInstances = ea.GetCustomAttributes(typeof(T), false);

                    if (attributeInstances.Length == 1)
                        return fn((T)attributeInstances[0]);
                }
            }
            catch { }

            return string.Empty;
        }

        private static string ExtractAssemblyVersion()
        {
            try
            {
                Assembly ea = Assembly.GetEntryAssembly();
                if (ea != null)
                    return ea.GetName().Version.ToString(3);
            }
            catch { }
            return string.Empty;
        }
    }
}
