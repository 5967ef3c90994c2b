// Stand-in for the Outlook interop type NameSpace (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The MAPI namespace of Outlook (Application.GetNamespace("MAPI")).
    /// </summary>
    [Guid("00063002-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface NameSpace
    {
        /// <summary>
        /// The top folders: one per mail store.
        /// </summary>
        [DispId(8451)]
        Folders Folders
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8451)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
