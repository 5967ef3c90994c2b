// Stand-in for the Outlook interop type Folders (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Folders are numbered from 1 to Count.
    /// </summary>
    [Guid("00063040-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Folders
    {
        [DispId(80)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(80)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(81)]
        [return: MarshalAs(UnmanagedType.Interface)]
        MAPIFolder Item([In, MarshalAs(UnmanagedType.Struct)] object Index);
    }
}
