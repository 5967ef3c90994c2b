// Stand-in for the SLP licence runtime (Microsoft.Licensing), written from the project's calls.
// It always refuses: no licence is ever found, no activation key is ever accepted, no activation
// server is reachable, and a protected method is never run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Licensing
{
    public class SLMRuntime
    {
        public SLMRuntime(string permutationShortId)
        {
            Licenses = new LicenseStore();
            Activation = new SLMActivation();
        }

        public LicenseStore Licenses { get; private set; }

        public ISLMActivation Activation { get; private set; }

        /// <summary>Runs a method protected by the runtime. With no licence it refuses and runs nothing.</summary>
        public static object ExecuteMethod(object instance, string methodId, string signature, object[] arguments, object context, object state)
        {
            throw new InvalidOperationException("Not licensed: no licence was found, so protected method " + methodId + " cannot run.");
        }
    }

    public enum LicenseLevel
    {
        Trial,
        Full
    }

    public interface ILicense
    {
        LicenseLevel LicenseLevel { get; }
        DateTime ActualExpirationDate { get; }
        bool IsValid { get; }
        string ActivationKey { get; }
        void Uninstall();
    }

    public interface ILicenseCollection : IEnumerable<ILicense>
    {
    }

    public interface IActivationKey
    {
    }

    /// <summary>The licences installed on this machine: there are none, and no key opens.</summary>
    public class LicenseStore
    {
        internal LicenseStore()
        {
        }

        public ILicenseCollection GetLicenses(string productName, string productVersion)
        {
            return new NoLicenses();
        }

        public IActivationKey OpenActivationKey(string key)
        {
            throw new InvalidLicenseKeyException("The activation key '" + key + "' is not valid.");
        }

        class NoLicenses : ILicenseCollection
        {
            public IEnumerator<ILicense> GetEnumerator()
            {
                yield break;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }

    public class InvalidLicenseKeyException : Exception
    {
        public InvalidLicenseKeyException(string message) : base(message)
        {
        }
    }
}
