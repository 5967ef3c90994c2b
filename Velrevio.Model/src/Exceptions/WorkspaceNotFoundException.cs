/*
 * Exception type that adds only a message-taking constructor to Exception.
 */
using System;

namespace Velrevio.Model.Exceptions
{
    public class WorkspaceNotFoundException : Exception
    {
        public WorkspaceNotFoundException(string message) : base(message) { }
    }
}
