/*
 * Stores attachment bytes in a local SQL Server Compact database, in the AttachmentsContents table
 * keyed by the attachment content id. Each call opens its own connection from the provider part of
 * an Entity Framework connection string. UploadFile and UpdateFile buffer the whole input stream
 * in memory with ReadAll and write it as a single parameter.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Security.Principal;
using System.Data.EntityClient;

namespace Velrevio.Model.Attachments
{
    public class AttachmentsDispatcherLocal : IAttachmentsDispatcher
    {
        private string connectionStr;

        /// <summary>
        /// EntityConnectionStringBuilder extracts the provider connection string, so the argument
        /// must be a full EF connection string and not a plain SQL CE one.
        /// </summary>
        public AttachmentsDispatcherLocal(string connectionString)
        {
            var builder = new EntityConnectionStringBuilder(connectionString);
            this.connectionStr = builder.ProviderConnectionString;
        }

        #region IAttachmentsDispatcher Members

        /// <summary>
        /// Only the bytes and the key are written; FileName and Length are not stored. The method
        /// returns true whenever the insert does not throw.
        /// </summary>
        public bool UploadFile(Guid attachmentContentId, string FileName, long Length, Stream FileByteStream)
        {
            using (var connection = new SqlCeConnection(connectionStr))
            {
                connection.Open();

                // The whole file is buffered in memory.
                var FileContents = ReadAll(FileByteStream);

                const string updateSql = "INSERT INTO {0} ({1},{2}) VALUES (@contents, @key)";
                var sql = string.Format(updateSql, "AttachmentsContents", "Contents", "Id");
                var cmd = new SqlCeCommand(sql, connection);
                cmd.Parameters.AddWithValue("@contents", FileContents);
                cmd.Parameters.AddWithValue("@key", attachmentContentId);
                cmd.ExecuteNonQuery();

                connection.Close();
            }

            return true;
        }

        public void DownloadFile(Guid attachmentContentId, out Stream FileByteStream)
        {
            using (var connection = new SqlCeConnection(connectionStr))
            {
                connection.Open();

                const string selectSql = "SELECT {1} FROM {0} WHERE [{2}] = @key";
                var sql = string.Format(selectSql, "AttachmentsContents", "Contents", "Id");
                var cmd = new SqlCeCommand(sql, connection);
                cmd.Parameters.AddWithValue("@key", attachmentContentId);

                // Expects a stored row. With none, ExecuteScalar returns null and reading
                // greetings.Length throws.
                var greetings = (byte[]) cmd.ExecuteScalar();

                // The bytes are copied into a new MemoryStream rewound to position 0, so the
                // returned stream is still readable after the connection closes.
                var stream = new MemoryStream();
                stream.Write(greetings, 0, greetings.Length);
                stream.Position = 0;

                connection.Close();
                FileByteStream = stream;
            }
        }

        /// <summary>
        /// Replaces Contents for an existing Id. If no row matches, nothing changes and the method
        /// still returns true.
        /// </summary>
        public bool UpdateFile(Guid attachmentContentId, string FileName, long Length, Stream FileByteStream)
        {
            using (var connection = new SqlCeConnection(connectionStr))
            {
                connection.Open();

                var FileContents = ReadAll(FileByteStream);

                const string updateSql = "UPDATE {0} SET Contents=@contents WHERE Id=@key";
                var sql = string.Format(updateSql, "AttachmentsContents");
                var cmd = new SqlCeCommand(sql, connection);
                cmd.Parameters.AddWithValue("@contents", FileContents);
                cmd.Parameters.AddWithValue("@key", attachmentContentId);
                cmd.ExecuteNonQuery();

                connection.Close();
            }

            return true;
        }

        /// <summary>
        /// Reads from the stream's current position to its end. With a progress-reporting stream,
        /// this read is what produces the progress events.
        /// </summary>
        private static byte[] ReadAll(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        #endregion
    }
}
