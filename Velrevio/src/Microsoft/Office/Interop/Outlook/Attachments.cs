/*
 * Declares the COM interface for an item's attachment collection. Callers can enumerate it, count
 * it, fetch an entry with the indexer, or add a new attachment. Every call is routed through
 * IDispatch by dispatch id.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook {
    [Guid("0006303C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Attachments : IEnumerable {
        [DispId(80)]
        int Count {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(80)]
            get;
        }
        /// <summary>
        /// The index is marshalled as a VARIANT, so it can be a number or a name. Outlook
        /// collections count from 1, so the first attachment is this[1].
        /// </summary>
        [DispId(0)]
        Microsoft.Office.Interop.Outlook.Attachment this[[In, MarshalAs(UnmanagedType.Struct)] object Index] {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Only Source is required. Any optional argument left out is sent as a missing VARIANT, so
        /// Outlook applies its default. Type takes an OlAttachmentType value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(101)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Outlook.Attachment Add([In, MarshalAs(UnmanagedType.Struct)] object Source, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Position, [In, Optional, MarshalAs(UnmanagedType.Struct)] object DisplayName);
    }
}
