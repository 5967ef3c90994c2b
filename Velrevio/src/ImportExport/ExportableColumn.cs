using System;
using System.Linq.Expressions;
using System.Windows;
using Velrevio.Common;

namespace Velrevio.ImportExport
{
    /// <summary>
    /// Describes one export column: how to read its value from a T, its header text and an optional
    /// format.
    /// </summary>
    public class ExportableColumn<T>
    {
        /// <summary>
        /// Stored as an expression tree; it must be compiled before it can be called.
        /// </summary>
        public Expression<Func<T, object>> Func { get; private set; }

        /// <summary>
        /// The name that goes into the header for this column
        /// </summary>
        public string HeaderString { get; private set; }

        /// <summary>
        /// A custom format for this column
        /// </summary>
        public string CustomFormatString { get; private set; }

        /// <summary>
        /// An item for an object that can be exported.
        /// </summary>
        /// <param name="headerString">The name of this column.</param>
        /// <param name="customFormatString">A custom format for this column.</param>
        public ExportableColumn(Expression<Func<T, object>> func, string headerString = "",
            string customFormatString = "")
        {
            Func = func;
            HeaderString = headerString;
            CustomFormatString = customFormatString;
        }
    }
}
