// Stand-in for the Outlook interop type MAPIFolder (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [Guid("00063006-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface MAPIFolder
    {
        [DispId(12289)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12289)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(8451)]
        Folders Folders
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8451)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Each read returns a new collection, so a sort applies only to the collection it was made on.
        /// </summary>
        [DispId(12544)]
        _Items Items
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12544)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
