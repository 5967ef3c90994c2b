/*
 * Writes text to disk for export: the one method writes a string to a file as UTF-8 and returns
 * either a plain IOActionResult or one wrapping the caught exception.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using Velrevio.Common;
using Velrevio.Common.FileSystem;
using Microsoft.Practices.Unity;
using System.IO;
using Velrevio.Common.Localization;

namespace Velrevio.ImportExport.IOSources
{
    public class TXTSource : IOSourceBase
    {
        /// <summary>
        /// Export board logs to txt
        /// </summary>
        public IOActionResult ExportBoardLogs(string targetPath, string content)
        {

            try
            {
                // Passing false for append overwrites any existing file; Encoding.UTF8 writes a
                // byte order mark first.
                using (StreamWriter writer = new StreamWriter(targetPath, false, Encoding.UTF8))
                {
                    writer.Write(content);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                return new IOActionResult(e);
            }
            return new IOActionResult();
        }
    }
}
