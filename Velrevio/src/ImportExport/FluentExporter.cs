using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace Velrevio.ImportExport
{
    /// <summary>
    /// Collects export columns one call at a time and writes the items as separated text: a header
    /// line, then one line per item. Values are written as they are; a null value leaves its field
    /// empty.
    /// </summary>
    public class FluentExporter<T> where T : class
    {
        private readonly IEnumerable<T> source;
        private readonly string separator;
        private readonly List<ExportableColumn<T>> columns = new List<ExportableColumn<T>>();

        public FluentExporter(IEnumerable<T> source, string separator)
        {
            this.source = source;
            this.separator = separator;
        }

        public FluentExporter<T> AddExportableColumn(Expression<Func<T, object>> func, string headerString = "", string customFormatString = "")
        {
            columns.Add(new ExportableColumn<T>(func, headerString, customFormatString));
            return this;
        }

        public void AsCSVString(TextWriter writer)
        {
            writer.WriteLine(string.Join(separator, columns.Select(c => c.HeaderString)));
            var getters = columns.Select(c => new { Get = c.Func.Compile(), c.CustomFormatString }).ToList();
            foreach (var item in source)
                writer.WriteLine(string.Join(separator, getters.Select(g => Format(g.Get(item), g.CustomFormatString))));
        }

        private static string Format(object value, string format)
        {
            if (value == null) return string.Empty;
            var formattable = value as IFormattable;
            return formattable != null && !string.IsNullOrEmpty(format) ? formattable.ToString(format, null) : value.ToString();
        }
    }
}
