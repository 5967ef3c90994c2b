// Stand-in for the Outlook interop type MailItem (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Calls go through IDispatch by number, so each DispId must match the member Outlook exposes;
    /// member names and their order here do not affect dispatch.
    /// </summary>
    [Guid("00063034-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface MailItem
    {
        [DispId(55)]
        string Subject
        {
            // Getter and setter share the same DispId; the runtime makes a property get or a
            // property put from it.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(55)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The value is passed in as a BSTR; a null string goes as a null BSTR.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(55)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(3098)]
        string SenderName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3098)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// The COM date comes back as a DateTime with no MarshalAs, read only.
        /// </summary>
        [DispId(3590)]
        System.DateTime ReceivedTime
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3590)]
            get;
        }

        /// <summary>
        /// Read only: the item's identifier as a string.
        /// </summary>
        [DispId(61470)]
        string EntryID
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(61470)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(37120)]
        string Body
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(37120)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(37120)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Body and HTMLBody are separate properties with their own DispIds; which one the mail
        /// shows follows BodyFormat.
        /// </summary>
        [DispId(62468)]
        string HTMLBody
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(62468)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(62468)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The enum crosses as its integer value, so OlBodyFormat values must match Outlook's.
        /// </summary>
        [DispId(64073)]
        OlBodyFormat BodyFormat
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(64073)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(64073)]
            [param: In]
            set;
        }

        /// <summary>
        /// Recipients and Attachments are returned as interfaces to live Outlook collections, not
        /// copies.
        /// </summary>
        [DispId(63508)]
        Recipients Recipients
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(63508)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(63509)]
        Attachments Attachments
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(63509)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Opens the mail in an Outlook window; Modal false returns at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(61606)]
        void Display([In, Optional, MarshalAs(UnmanagedType.Struct)] object Modal);
    }
}
