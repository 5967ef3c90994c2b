/*
 * Decides whether the add-in may run and whether it counts as a trial, using three sources:
 * licenses held by the Microsoft.Licensing SLM runtime, a ".lic" file beside the executing
 * assembly, and a trial clock counted from the creation date of the local database file.
 * CurrentLicense picks one runtime license on first use and caches it, and CheckLocalLicense
 * caches its file check for the life of the instance. HasValidLicense accepts a local file or a
 * running trial before it consults the runtime license. ActivateLicense does not touch the cached
 * license, so callers must call ClearCurrentLicense afterwards to see a newly activated one.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Licensing;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.FileSystem;
using Velrevio.Utils;
using System.Linq;

namespace Velrevio.Ribbon.Services
{
    public class LicenseService : ILicenseService
    {
        public static string STR_PermutationShortId = "6005f";
        public static string STR_ProductName = "Velrevio";
        public static string STR_ProductVersion = "Board";

        // The trial period will be 15 days.  This is the only place the duration is defined.
        private const int trialPeriod = 15;

        /// <summary>
        /// The single runtime built in the constructor, shared by activation, license lookup and
        /// CachedSLMRuntime.
        /// </summary>
        private SLMRuntime cachedRuntime = null;
        /// <summary>
        /// Null means "not looked up yet". GetCurrentLicense can itself return null, so with no
        /// license installed every CurrentLicense access repeats the lookup.
        /// </summary>
        private ILicense _currentLicense = null;

        /// <summary>
        /// Stays null until CheckLocalLicense first runs and then holds its answer, so a .lic file
        /// added later is not noticed by this instance.
        /// </summary>
        private bool? _HasLocalLicense = null;

        public LicenseService()
        {
            cachedRuntime = new SLMRuntime(STR_PermutationShortId);
            _HasLocalLicense = null;
        }

        /// <summary>
        /// Subtracts whole days since the database file was created from trialPeriod and clamps the
        /// result at 0. For example, a file created 12 days ago gives 3 and one created 20 days ago
        /// gives 0. With no database file, TrialDaysTotal gives -1 and this reports 1, so the trial
        /// is never treated as passed.
        /// </summary>
        public int DaysLeft
        {
            get
            {
                int daysPassed = TrialDaysTotal();
                if (daysPassed< 0)
                {
                    return 1;
                }

                int daysLeft = trialPeriod - daysPassed;
                return daysLeft > 0 ? daysLeft : 0;
            }
        }

        /// <summary>
        /// Returns true only if Activate completes. An invalid-key exception propagates unchanged,
        /// while server and client activation errors become InvalidOperationException carrying
        /// their ActivationError text.
        /// </summary>
        public bool ActivateLicense(string key)
        {
            try
            {
                ISLMActivation activation = cachedRuntime.Activation;
                IActivationKey activationKey = cachedRuntime.Licenses.OpenActivationKey(key);
                IActivationClient client = activation.CreateActivationClient("Velrevio", "");
                client.Activate(key, "");
                return true;
            }
            catch (InvalidLicenseKeyException exc)
            {
                throw exc;
            }
            catch (ActivationServerException exc)
            {
                throw new InvalidOperationException("Activation Failure: " + exc.ActivationError);
            }
            catch (ActivationClientException exc2)
            {
                throw new InvalidOperationException("Activation Client Failure:" + exc2.ActivationError);
            }
        }

        /// <summary>
        /// The software is in trial if the current active license is a trial license OR there is no active license and the trial period has yet to be exceeded.
        /// </summary>
        public bool IsTrial()
        {
            // Exit early if there is a valid flexible activation key
            if (CurrentLicense != null && CurrentLicense.LicenseLevel != LicenseLevel.Trial)
            {
                return false;
            }

            // Check local trial license
            if (CheckLocalLicense()) return false;
            // Reached with a trial-level license or with no license at all; this branch does not
            // look at DaysLeft.
            return true;
        }

        /// <summary>
        /// Returns the activation key if there is a current license, otherwise the default or trial key is returned.
        /// </summary>
        public string GetActivationKey()
        {
            // With no runtime license, a fixed placeholder key is returned instead of null.
            return CurrentLicense != null ? CurrentLicense.ActivationKey : "00000-00000-00000-00000";
        }

        public ILicense CurrentLicense
        {
            get
            {
                if (_currentLicense == null) _currentLicense = GetCurrentLicense();
                return _currentLicense;
            }
        }

        /// <summary>
        /// Keeps the first license returned for this product name and version, and replaces it only
        /// with a Full-level license that expires later. For example, a Trial expiring at day 30
        /// followed by a Full license expiring at day 10 leaves the Trial selected. An empty
        /// collection gives null.
        /// </summary>
        private ILicense GetCurrentLicense()
        {
            ILicense license = null;
            ILicenseCollection licenses = cachedRuntime.Licenses.GetLicenses(STR_ProductName, STR_ProductVersion);
            foreach (ILicense lic in licenses)
            {
                if (license == null)
                {
                    license = lic;
                }
                else
                {
                    // If already have a license, see if this one is usable
                    if (lic.LicenseLevel == LicenseLevel.Full)
                    {
                        if (license.ActualExpirationDate < lic.ActualExpirationDate) license = lic;
                    }
                }
            }
            return license;
        }

        public SLMRuntime CachedSLMRuntime
        {
            get{ return cachedRuntime; }
        }

        /// <summary>
        /// Replaces the cache with a fresh lookup rather than clearing it; the result may still be
        /// null.
        /// </summary>
        public void ClearCurrentLicense()
        {
            _currentLicense = GetCurrentLicense();
        }

        public bool HasValidLicense
        {
            get
            {
                // A valid local file or remaining trial days return true before the runtime
                // license is read at all.
                if (CheckLocalLicense() || !TrialPassed()) return true;
                return CurrentLicense != null && CurrentLicense.IsValid;
            }
        }

        /// <summary>
        /// Takes the first file in the assembly's folder whose full path contains ".lic" anywhere
        /// (so "a.licx" also matches) and validates it with SecurityHelper.
        /// </summary>
        private bool CheckLocalLicense()
        {
            if (_HasLocalLicense == null)
            {
                // Set before the search so that a folder without a matching file leaves a cached
                // false.
                _HasLocalLicense = false;

                // Find licence file in deployment folder
                string fullPath = Assembly.GetExecutingAssembly().CodeBase;
                // CodeBase is a file URI; taking its Path and unescaping it turns, for example,
                // "%20" back into a space so Path.GetDirectoryName gets a real local path.
                var uri = new UriBuilder(fullPath);
                string localUrl = Uri.UnescapeDataString(uri.Path);

                string licenseFile = Directory.GetFiles(Path.GetDirectoryName(localUrl)).FirstOrDefault(f => f.Contains(".lic"));

                if (!string.IsNullOrEmpty(licenseFile) && File.Exists(licenseFile))
                    _HasLocalLicense = SecurityHelper.IsValidLicenseFile(licenseFile);
            }
            return _HasLocalLicense.Value;
        }

        private bool TrialPassed()
        {
            // Becomes true once DaysLeft drops to 0.
            if (DaysLeft > 0)
            {
                return false;
            }

            return true;
        }

        private int TrialDaysTotal()
        {
            if (File.Exists(VelrevioFileSystem.DatabaseFile))
            {
                DateTime createTime = File.GetCreationTime(VelrevioFileSystem.DatabaseFile);
                // Compares dates only, so a file created at 23:00 yesterday counts as 1 day at
                // 01:00 today.
                return (int)(DateTime.Now.Date - createTime.Date).TotalDays;
            }
            else
            {
                return -1;
            }
        }

    }
}
