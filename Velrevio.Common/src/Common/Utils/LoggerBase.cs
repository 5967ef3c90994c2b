/*
 * Appends timestamped entries to a daily log file in a folder set at construction.
 * ProcessUnhandledException flattens an exception chain into one text block, and LogError passes a
 * plain message. Both go through Log, which writes under a per-instance lock so entries from
 * concurrent callers do not interleave. If the daily file cannot be written, Log retries into a
 * new file named by a random GUID, and if that also fails the entry is dropped without raising.
 */
using System;
using System.IO;
using System.Text;

namespace Velrevio.Common.Utils
{
    public class LoggerBase
    {
        protected string _logsFolder;

        public string LogFolder => _logsFolder;

        protected Object logReportLock = new Object();

        public LoggerBase(string folderPath)
        {
            _logsFolder = folderPath;
        }

        public void ProcessUnhandledException(Exception exception, string message = null)
        {
            var builder = new StringBuilder();
            // The header records only the outermost exception's type; a null exception leaves it
            // empty and logs just the message line.
            string type = exception != null ? exception.GetType().ToString() : string.Empty;
            // Append adds no line break, so the first exception message continues this line: "Save
            // failed" plus "Disk full" gives "##Message:Save failedDisk full".
            builder.Append("##Message:" + message);
            for (; exception != null; exception = exception.InnerException)
            {
                builder.AppendLine(exception.Message);
                builder.AppendLine("--Call stack");
                builder.AppendLine(exception.StackTrace);
                builder.AppendLine("--Inner exception");
            }

            Log(builder.ToString(), type);
        }

        public void LogError(string errorMessage)
        {
            Log(errorMessage, string.Empty);
        }

        protected void Log(string messageToLog, string type)
        {
            var builder = new StringBuilder();
            builder.AppendLine("------------------------------------------" + DateTime.Now);
            lock (logReportLock)
            {
                try
                {
                    if (!Directory.Exists(_logsFolder))
                        Directory.CreateDirectory(_logsFolder);
                    // The file name carries the local date as yyyyMMdd, so one day's entries share
                    // a file and a new file starts after midnight.
                    StreamWriter writer = File.AppendText(Path.Combine(_logsFolder, $"Velrevio{DateTime.Now.ToString("yyyyMMdd")}.log"));
                    writer.WriteLine($"------- {type} {DateTime.Now}  -------------------------");
                    writer.WriteLine(messageToLog);
                    writer.WriteLine();
                    writer.Close();
                }
                catch
                {
                    try
                    {
                        if (!Directory.Exists(_logsFolder))
                            Directory.CreateDirectory(_logsFolder);
                        StreamWriter writer2 = File.AppendText(Path.Combine(_logsFolder, $"{Guid.NewGuid()}.log"));
                        writer2.WriteLine($"------- {type} {DateTime.Now}  -------------------------");
                        writer2.WriteLine(messageToLog);
                        writer2.WriteLine();
                        writer2.Close();
                    }
                    catch
                    {

                    }
                }
            }
        }
    }
}
