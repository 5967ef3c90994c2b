/*
 * Carries the outcome of an import or export call. Success means no exception was stored, and the
 * task list is created on first read so callers can check its count without a null check.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.ImportExport
{
    public class IOActionResult
    {
        private List<SerializableTask> _ResultTasks;

        public IOActionResult(Exception ex = null)
        {
            Exception = ex;
        }

        public bool IsSuccessful
        {
            get { return this.Exception == null; }
        }

        public bool OverrideExceptionMessage { get; set; }

        /// <summary>
        /// An empty task list counts as canceled, so a successful call that yields zero tasks also
        /// reads as canceled.
        /// </summary>
        public bool IsCanceled
        {
            get { return this.ResultTasks.Count == 0; }
        }

        public List<SerializableTask> ResultTasks
        {
            get
            {
                if (_ResultTasks == null)
                    _ResultTasks = new List<SerializableTask>();
                return _ResultTasks;
            }
            set { _ResultTasks = value; }
        }

        public Exception Exception { get; set; }
    }
}
