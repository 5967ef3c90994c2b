/*
 * Outcome of a command: it is successful exactly when no exception is stored, so the default
 * constructor yields success.
 */
using System;
namespace Velrevio.Model.Commands
{
    public class CommandResult
    {
        public CommandResult(Exception exception = null)
        {
            Exception = exception;
        }

        public Exception Exception { get; set; }

        public bool IsSuccessful
        {
            get { return Exception == null; }
        }
    }

}
