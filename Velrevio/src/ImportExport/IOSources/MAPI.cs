/*
 * Collects recipients and attachment paths on the instance, then SendMailPopup copies both lists
 * into unmanaged arrays of the native structs, points the message at them and calls MAPISendMail
 * with flags for logon UI and a dialog. Every block it allocates is listed and freed in finally,
 * whether the call succeeds, is cancelled or throws. The lists are never cleared, so a second send
 * includes everything added before it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velrevio.ImportExport.IOSources
{
    /// <summary>
    /// Simple MAPI (mapi32.dll MAPISendMail): hands a message to the default mail client, which
    /// shows it to the user to send.
    /// </summary>
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x1;
        /// <summary>
        /// OR-ed with MAPI_LOGON_UI in SendMailPopup, so the client may ask for a logon and shows
        /// the message instead of sending it silently.
        /// </summary>
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

        private readonly List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
        private readonly List<string> attachments = new List<string>();

        [DllImport("MAPI32.DLL")]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        public void AddRecipientTo(string email)
        {
            // Only the name field carries the email; address is left null.
            recipients.Add(new MapiRecipDesc { recipClass = MAPI_TO, name = email });
        }

        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        /// <summary>
        /// Opens the mail client's compose window; returns the MAPI result code, 0 on success.
        /// A cancel by the user is not an error.
        /// </summary>
        public int SendMailPopup(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            // Holds each unmanaged block made by Allocate so the finally can free it; IntPtr.Zero
            // for an empty list is never added.
            var allocated = new List<IntPtr>();
            try
            {
                message.recips = Allocate(recipients, allocated, out message.recipCount);
                // Name is the file name alone, so C:\tmp\report.csv is offered as report.csv while
                // path keeps the full location.
                var files = attachments.ConvertAll(a => new MapiFileDesc { position = -1, path = a, name = System.IO.Path.GetFileName(a) });
                message.files = Allocate(files, allocated, out message.fileCount);
                // Zero session and zero window mean no existing MAPI session and no parent window;
                // any code other than success or user abort becomes an exception.
                int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                if (result != SUCCESS_SUCCESS && result != MAPI_USER_ABORT)
                    throw new InvalidOperationException("MAPISendMail failed with code " + result);
                return result;
            }
            finally
            {
                allocated.ForEach(Marshal.FreeHGlobal);
            }
        }

        /// <summary>
        /// Lays the items out back to back in one block and gives their count through count; three
        /// items of size S take 3*S bytes, item i at offset i*S. An empty list allocates nothing
        /// and returns IntPtr.Zero.
        /// </summary>
        private static IntPtr Allocate<T>(List<T> items, List<IntPtr> allocated, out int count)
        {
            count = items.Count;
            if (count == 0) return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr block = Marshal.AllocHGlobal(size * count);
            allocated.Add(block);
            for (int i = 0; i < count; i++)
                Marshal.StructureToPtr(items[i], IntPtr.Add(block, i * size), false);
            return block;
        }

        /// <summary>
        /// Field order and types must match the native layout, since Sequential marshals fields in
        /// declaration order; as a class it is passed to MAPISendMail by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
