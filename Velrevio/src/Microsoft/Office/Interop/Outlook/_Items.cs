/*
 * Declares the COM interface for the items in an Outlook folder. Callers can count, sort,
 * enumerate and fetch items, and can ask for recurring appointments to be expanded. Every call is
 * dispatched by id, so the declared order does not matter.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook {
    [Guid("00063041-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface _Items : IEnumerable {
        [DispId(80)]
        int Count {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(80)]
            get;
        }
        /// <summary>
        /// Outlook expands recurrences only after the items have been sorted by "[Start]". While
        /// expansion is on, Count does not give a reliable total.
        /// </summary>
        [DispId(206)]
        bool IncludeRecurrences {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(206)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(206)]
            [param: In]
            set;
        }
        /// <summary>
        /// Property names the field to sort by, such as "[Start]". Leaving out Descending sorts in
        /// ascending order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(97)]
        void Sort([In, MarshalAs(UnmanagedType.BStr)] string Property, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Descending);

        /// <summary>
        /// Items can be of different kinds, so this returns a plain IDispatch object that the
        /// caller must cast. The index starts at 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(81)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item([In, MarshalAs(UnmanagedType.Struct)] object Index);
    }
}
