// Stand-in for the Outlook interop type Recipient (Microsoft.Office.Interop.Outlook, not available as a
// package), written from the project's calls. Its members are called through IDispatch by DispId.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [Guid("00063045-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Recipient
    {
    }
}
