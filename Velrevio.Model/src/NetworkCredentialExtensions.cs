/*
 * Extension methods that tell a plain NetworkCredential from any derived credential type, and name
 * the account as the current Windows identity for derived types or as Domain\UserName otherwise.
 */
using System.Net;
using System.Security.Principal;

namespace Velrevio.Model
{
    public static class NetworkCredentialExtensions
    {
        public static bool IsSystem(this NetworkCredential credential)
        {
            // This is an exact-type test: a plain NetworkCredential gives false and an instance of
            // any subclass gives true.
            return credential.GetType() != typeof(NetworkCredential);
        }

        public static string GetAccountName(this NetworkCredential credential)
        {
            if (credential.IsSystem())
                return WindowsIdentity.GetCurrent().Name;
            else
                return credential.Domain + "\\" + credential.UserName;
        }
    }
}
