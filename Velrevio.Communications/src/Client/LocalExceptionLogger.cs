using System;
using System.IO;
using Velrevio.Common.Utils;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// Writes the communication layer's exceptions to the client's daily log in
    /// LocalApplicationData\Velrevio\Logs.
    /// </summary>
    public static class LocalExceptionLogger
    {
        private static readonly LoggerBase logger = new LoggerBase(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velrevio", "Logs"));

        public static void ProcessUnhandledException(Exception exception)
        {
            logger.ProcessUnhandledException(exception);
        }
    }
}
