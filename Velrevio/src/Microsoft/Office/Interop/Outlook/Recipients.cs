/*
 * Declares the COM interface for an Outlook item's recipient list. It can be enumerated, and names
 * can be added to it; every call goes through IDispatch.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook {
    [Guid("0006303B-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Recipients : IEnumerable {
        /// <summary>
        /// Adds a recipient from a display name or address string and returns the new Recipient.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(111)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Outlook.Recipient Add([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
