// Stand-in for the SLP installation library (Slps.Licensing.Installation), written from the project's calls.
// The licence store needs no installing here, so the install check reports the product installed
// and the program goes on to its licence check, which the Microsoft.Licensing stand-in refuses.
using System;

namespace Slps.Licensing.Installation
{
    public class PermutationInstallerBase : IDisposable
    {
        public PermutationInstallerBase(string permutationShortId)
        {
        }

        /// <summary>Would throw StorageInaccessibleException when the licence store cannot be reached; here it always can.</summary>
        public void VerifyInstalled()
        {
        }

        public void Dispose()
        {
        }
    }

    public class StorageInaccessibleException : Exception
    {
    }
}
