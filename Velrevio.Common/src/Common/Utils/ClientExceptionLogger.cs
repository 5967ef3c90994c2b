using System;
using Velrevio.Common.FileSystem;

namespace Velrevio.Common.Utils
{
    /// <summary>
    /// The client's log, one file per day in the logs folder.
    /// </summary>
    public static class ClientExceptionLogger
    {
        private static readonly Lazy<LoggerBase> logger = new Lazy<LoggerBase>(() => new LoggerBase(VelrevioFileSystem.LogsFolder));

        public static void LogError(this Exception exception, string message = null)
        {
            logger.Value.ProcessUnhandledException(exception, message);
        }

        public static void LogError(string message)
        {
            logger.Value.LogError(message);
        }
    }
}
