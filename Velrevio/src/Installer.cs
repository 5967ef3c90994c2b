/*
 * Installer marked for install tools that gives its base the license service's permutation short
 * id.
 */
using Velrevio.Ribbon.Services;
using Slps.Licensing.Installation;
using System.ComponentModel;

namespace Velrevio
{
    [RunInstaller(true)]
    public class Installer : PermutationInstallerBase
    {

        public Installer()
            : base(LicenseService.STR_PermutationShortId)
        {
        }
    }
}
