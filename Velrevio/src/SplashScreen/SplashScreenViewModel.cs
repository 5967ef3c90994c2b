/*
 * Reports splash-screen loading progress as the Status text, fed by two sources. The first is each
 * assembly loaded into the application domain after construction. The second is each Prism module
 * completion once a Unity container has been assigned through Container. Module completions
 * increment LoadedModules, whose setter compares the count with the catalog's module count and
 * switches Status to the welcome text when it is reached. The constructor also fixes IsTrial and
 * picks ImgSource from the trial flag and today's date.
 */
using System;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;

using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.SplashScreen
{
    public class SplashScreenViewModel : ViewModel
    {

        private IModuleManager moduleManager;
        private IModuleCatalog moduleCatalog;

        private const int maxStatusLength = 30;
        private string _status;
        private bool _IsTrial;
        private int _loadedModules = 0;
        private bool _areModulesLoading = false;


        /// <summary>
        /// Write-only; it must be given a container that resolves IModuleManager and
        /// IModuleCatalog. ModulesCount is raised because its value becomes nonzero only once the
        /// catalog is set.
        /// </summary>
        public IUnityContainer Container
        {
            set
            {
                this.moduleManager = value.Resolve<IModuleManager>();
                this.moduleCatalog = value.Resolve<IModuleCatalog>();

                this.moduleManager.LoadModuleCompleted += new EventHandler<LoadModuleCompletedEventArgs>(moduleManager_LoadModuleCompleted);
                OnPropertyChanged("ModulesCount");
            }
        }


        public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public bool IsTrial
        {
            get { return _IsTrial; }
            set
            {
                if (_IsTrial != value)
                {
                    _IsTrial = value;
                    OnPropertyChanged("IsTrial");

                }
            }
        }

        /// <summary>
        /// Returns 0 until Container has been set, so before that any change to LoadedModules
        /// already satisfies the completion check in its setter.
        /// </summary>
        public int ModulesCount
        {
            get
            {
                if (this.moduleCatalog != null && this.moduleCatalog.Modules != null)
                    return this.moduleCatalog.Modules.Count();
                return 0;
            }
        }


        private readonly string AllModulesCompletedStatus = "Welcome to Velrevio";





        public string VersionText
        {
            get
            {
                Assembly a = Assembly.GetExecutingAssembly();
                System.Version ver = a.GetName().Version;
                return String.Format("Version: {0}", ver.ToString());
            }
        }


        /// <summary>
        /// Decides which splash image we are showing 
        /// </summary>
        public int ImgSource { get; set; }

        /// <summary>
        /// The number of loaded modules.
        /// </summary>
        public int LoadedModules
        {
            get { return _loadedModules; }

            set
            {
                if (_loadedModules != value)
                {
                    _loadedModules = value;
                    OnPropertyChanged("LoadedModules");

                    // Uses >= so the welcome text also appears if completions exceed the catalog
                    // count. Example with 3 modules: the third completion sets 3, and 3 >= 3
                    // replaces the Loading text just written for that module.
                    if (this._loadedModules >= this.ModulesCount)
                    {
                        this.UpdateStatus(AllModulesCompletedStatus);
                    }
                }
            }
        }

        public bool AreModulesLoading
        {
            get { return _areModulesLoading; }
            set
            {
                if (_areModulesLoading != value)
                {
                    // Only a false-to-true change resets the counter. Because
                    // moduleManager_LoadModuleCompleted sets true on every completion, the reset
                    // happens only at the first one, before its increment.
                    if (value == true)
                        this.LoadedModules = 0;

                    _areModulesLoading = value;
                    OnPropertyChanged("AreModulesLoading");
                }
            }
        }

        public SplashScreenViewModel(bool isTrial)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;

            currentDomain.AssemblyLoad += new AssemblyLoadEventHandler(currentDomain_AssemblyLoad);

            IsTrial = isTrial; 


            if (isTrial)
            {
                // December or 1–2 January picks the second value of each pair: 4 instead of 3 for
                // trial, 2 instead of 1 otherwise.
                if (DateTime.Now.Month == 12 || (DateTime.Now.Month == 1 && DateTime.Now.Day < 3))
                    ImgSource = 4;
                else
                    ImgSource = 3;
            }
            else
            {
                if (DateTime.Now.Month == 12 || (DateTime.Now.Month == 1 && DateTime.Now.Day < 3))
                    ImgSource = 2;
                else
                    ImgSource = 1;
            }

        }






        private void currentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            string assemblyName = args.LoadedAssembly.GetName().Name;
            // Example: a 35-character name is cut to its first 30 characters plus the ellipsis, 33
            // in all; names of 30 characters or fewer are shown whole.
            if (assemblyName.Length > maxStatusLength)
            {
                assemblyName = assemblyName.Substring(0, maxStatusLength) + "...";
            }

            UpdateStatus(string.Format("Loading Assembly: {0}", assemblyName));
        }

        private void moduleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
        {
            this.AreModulesLoading = true;
            UpdateStatus(string.Format("Loading {0}", e.ModuleInfo.ModuleName));
            this.LoadedModules += 1;
        }

        private void UpdateStatus(string newStatus)
        {
            this.Status = newStatus;
        }

    }
}
