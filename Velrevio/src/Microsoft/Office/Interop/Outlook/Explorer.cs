// Stand-in for the Outlook interop type Explorer (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [Guid("00063003-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Explorer
    {
        /// <summary>
        /// The items selected in the Outlook window.
        /// </summary>
        [DispId(8801)]
        Selection Selection
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8801)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
