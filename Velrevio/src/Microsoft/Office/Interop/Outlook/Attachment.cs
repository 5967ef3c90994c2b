/*
 * Declares the COM interface for one Outlook attachment, called late-bound through IDispatch using
 * the listed dispatch ids. Callers read its file name and save it to disk.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Outlook
{
    [Guid("00063007-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Attachment
    {
        /// <summary>
        /// The getter returns a BSTR, which is marshalled into a managed string.
        /// </summary>
        [DispId(14084)]
        string FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(14084)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Writes the attachment's content to the given path, sent as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(104)]
        void SaveAsFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
    }
}
