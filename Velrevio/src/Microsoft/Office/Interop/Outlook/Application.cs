// Stand-in for the Outlook interop type Application (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Got from a running Outlook (Marshal.GetActiveObject("Outlook.Application")) or made from its
    /// CLSID; where Outlook is not running or not installed, both fail with a COMException.
    /// </summary>
    [Guid("00063001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Application
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(266)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem([In] OlItemType ItemType);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(272)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NameSpace GetNamespace([In, MarshalAs(UnmanagedType.BStr)] string Type);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(273)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Explorer ActiveExplorer();
    }
}
