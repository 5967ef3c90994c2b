/*
 * Holds one archived board record as mutable properties, each backed by a private field. Every
 * setter compares the incoming value with the stored one. Only when they differ does it store the
 * value and raise PropertyChanged with the property's name as a string literal, so listeners hear
 * of real changes and not of repeated assignments. There is no logic beyond this and no navigation
 * property, so an instance can be filled in any order and the only side effect is the
 * notifications.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model {
    /// <summary>
    /// No setter validates its value: nulls, negative numbers and default dates are all stored
    /// exactly as given.
    /// </summary>
    public class ArchivedBoard : INotifyPropertyChanged {
        /// <summary>
        /// Backing fields start at their type defaults (Guid.Empty, null, 0, false,
        /// DateTime.MinValue) until a setter runs. Assigning a default to a fresh instance
        /// therefore raises no event, because the comparison sees no change.
        /// </summary>
        private Guid _Id;
        private string _Name;
        private int _Order;
        private bool _ShowGoals;
        /// <summary>
        /// Nullable, so the absence of a value can be stored and told apart from Guid.Empty.
        /// </summary>
        private Guid? _OwnerId;
        private Guid _WorkspaceId;
        private string _CreatedBy;
        private DateTime _CreatedDate;
        private string _IntegrationType;
        private string _IntegrationUrl;
        private string _IntegrationConfig;
        private bool _AllowOverFlow;
        private string _ArchivedBy;
        private DateTime _ArchivedDate;
        private Guid? _ArchivedParent;
        private bool _AreRowsTimebound;
        private int _EstimateUnits;
        private bool _CountSubTasks;
        private bool _ShowWeekendsInBurndowns;
        private bool _DisableHtmlInDescription;
        private bool _AutoClearEstimations;
        private bool _AllowChangeParent;
        private bool _IsSharedScope;
        private bool _AutoCollapseTasks;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local before the null test, so a handler that unsubscribes
        /// on another thread between the test and the call cannot cause a NullReferenceException.
        /// Handlers run synchronously, before the calling setter returns.
        /// </summary>
        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }



        #endregion

        #region Primitive Properties

        public Guid Id {
            get {
                return _Id;
            }
            set {
                // The inequality test suppresses redundant notifications: setting Id to the Guid
                // it already holds changes nothing and raises no event.
                if(_Id != value) {
                    _Id = value;
                    // The literal must match the property name exactly. If the property is renamed
                    // and this string is left behind, listeners that filter by name will miss the
                    // change.
                    this.OnPropertyChanged("Id");
                }
            }
        }

        public string Name {
            get {
                return _Name;
            }
            set {
                // String != compares contents ordinally. Assigning an equal string held in a
                // different instance raises no event, while changing only case ("abc" to "ABC")
                // does.
                if(_Name != value) {
                    _Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public int Order {
            get {
                return _Order;
            }
            set {
                if(_Order != value) {
                    _Order = value;
                    this.OnPropertyChanged("Order");
                }
            }
        }

        public bool ShowGoals {
            get {
                return _ShowGoals;
            }
            set {
                if(_ShowGoals != value) {
                    _ShowGoals = value;
                    this.OnPropertyChanged("ShowGoals");
                }
            }
        }

        public Guid? OwnerId {
            get {
                return _OwnerId;
            }
            set {
                // Lifted Guid? comparison: null to null counts as no change, while null to a Guid
                // or a Guid to null counts as a change and notifies.
                if(_OwnerId != value) {
                    _OwnerId = value;
                    this.OnPropertyChanged("OwnerId");
                }
            }
        }

        public Guid WorkspaceId {
            get {
                return _WorkspaceId;
            }
            set {
                if(_WorkspaceId != value) {
                    _WorkspaceId = value;
                    this.OnPropertyChanged("WorkspaceId");
                }
            }
        }

        public string CreatedBy {
            get {
                return _CreatedBy;
            }
            set {
                if(_CreatedBy != value) {
                    _CreatedBy = value;
                    this.OnPropertyChanged("CreatedBy");
                }
            }
        }

        public DateTime CreatedDate {
            get {
                return _CreatedDate;
            }
            set {
                // DateTime equality compares ticks only. Changing just the Kind (Local to Utc with
                // the same ticks) is treated as no change, so the new value is neither stored nor
                // announced.
                if(_CreatedDate != value) {
                    _CreatedDate = value;
                    this.OnPropertyChanged("CreatedDate");
                }
            }
        }

        public string IntegrationType {
            get {
                return _IntegrationType;
            }
            set {
                if(_IntegrationType != value) {
                    _IntegrationType = value;
                    this.OnPropertyChanged("IntegrationType");
                }
            }
        }

        public string IntegrationUrl {
            get {
                return _IntegrationUrl;
            }
            set {
                if(_IntegrationUrl != value) {
                    _IntegrationUrl = value;
                    this.OnPropertyChanged("IntegrationUrl");
                }
            }
        }

        public string IntegrationConfig {
            get {
                return _IntegrationConfig;
            }
            set {
                if(_IntegrationConfig != value) {
                    _IntegrationConfig = value;
                    this.OnPropertyChanged("IntegrationConfig");
                }
            }
        }

        public bool AllowOverFlow {
            get {
                return _AllowOverFlow;
            }
            set {
                // For a bool an event fires only on a true/false flip. Setting true twice raises
                // one event, and toggling twice raises two events and ends where it started.
                if(_AllowOverFlow != value) {
                    _AllowOverFlow = value;
                    this.OnPropertyChanged("AllowOverFlow");
                }
            }
        }

        public string ArchivedBy {
            get {
                return _ArchivedBy;
            }
            set {
                if(_ArchivedBy != value) {
                    _ArchivedBy = value;
                    this.OnPropertyChanged("ArchivedBy");
                }
            }
        }

        public DateTime ArchivedDate {
            get {
                return _ArchivedDate;
            }
            set {
                // The same tick-only comparison as CreatedDate applies, so a value differing only
                // in Kind is ignored.
                if(_ArchivedDate != value) {
                    _ArchivedDate = value;
                    this.OnPropertyChanged("ArchivedDate");
                }
            }
        }

        public Guid? ArchivedParent {
            get {
                return _ArchivedParent;
            }
            set {
                // As with OwnerId, moving between null and a Guid notifies, but null to null does
                // not.
                if(_ArchivedParent != value) {
                    _ArchivedParent = value;
                    this.OnPropertyChanged("ArchivedParent");
                }
            }
        }

        public bool AreRowsTimebound {
            get {
                return _AreRowsTimebound;
            }
            set {
                if(_AreRowsTimebound != value) {
                    _AreRowsTimebound = value;
                    this.OnPropertyChanged("AreRowsTimebound");
                }
            }
        }

        public int EstimateUnits {
            get {
                return _EstimateUnits;
            }
            set {
                // Any int is accepted, including zero and negatives; only an actual change of
                // number raises the event.
                if(_EstimateUnits != value) {
                    _EstimateUnits = value;
                    this.OnPropertyChanged("EstimateUnits");
                }
            }
        }

        public bool CountSubTasks {
            get {
                return _CountSubTasks;
            }
            set {
                if(_CountSubTasks != value) {
                    _CountSubTasks = value;
                    this.OnPropertyChanged("CountSubTasks");
                }
            }
        }

        public bool ShowWeekendsInBurndowns {
            get {
                return _ShowWeekendsInBurndowns;
            }
            set {
                if(_ShowWeekendsInBurndowns != value) {
                    _ShowWeekendsInBurndowns = value;
                    this.OnPropertyChanged("ShowWeekendsInBurndowns");
                }
            }
        }

        public bool DisableHtmlInDescription {
            get {
                return _DisableHtmlInDescription;
            }
            set {
                if(_DisableHtmlInDescription != value) {
                    _DisableHtmlInDescription = value;
                    // The name raised here must stay in step with the property for listeners that
                    // filter on it.
                    this.OnPropertyChanged("DisableHtmlInDescription");
                }
            }
        }

        public bool AutoClearEstimations {
            get {
                return _AutoClearEstimations;
            }
            set {
                if(_AutoClearEstimations != value) {
                    _AutoClearEstimations = value;
                    this.OnPropertyChanged("AutoClearEstimations");
                }
            }
        }

        public bool AllowChangeParent {
            get {
                return _AllowChangeParent;
            }
            set {
                if(_AllowChangeParent != value) {
                    _AllowChangeParent = value;
                    this.OnPropertyChanged("AllowChangeParent");
                }
            }
        }

        public bool IsSharedScope {
            get {
                return _IsSharedScope;
            }
            set {
                if(_IsSharedScope != value) {
                    _IsSharedScope = value;
                    this.OnPropertyChanged("IsSharedScope");
                }
            }
        }

        public bool AutoCollapseTasks {
            get {
                return _AutoCollapseTasks;
            }
            set {
                if(_AutoCollapseTasks != value) {
                    _AutoCollapseTasks = value;
                    this.OnPropertyChanged("AutoCollapseTasks");
                }
            }
        }


        #endregion

        #region Navigation Properties

        #endregion

    }
}
