/*
 * Backs the user configuration screen: profile fields, a photo cropping workflow and many
 * preferences. Profile and crop values live in private fields. Most preferences read and write the
 * shared UserSettings store directly, and some also publish a Prism aggregator event so other
 * views react at once. A few properties raise plain .NET events for the owner to handle.
 * Initialize must run before any setter that publishes, since those go through _EventAggregator;
 * it also subscribes so that ShowOnlyMyTasks changes published anywhere refresh this binding.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.Ribbon.UserConfigure
{
	public class UserConfigureViewModel : ViewModel
	{
		/// <summary>
		/// Null until Initialize runs, so a real change to ShowTaskID, ShowOnlyMyTasks,
		/// HideEmptyRows, PinFirstSection, ShowCategoryColors or FullCategoryPath before then
		/// dereferences null.
		/// </summary>
		IEventAggregator _EventAggregator;

		public void Initialize(IEventAggregator eventAggregator)
		{
			_EventAggregator = eventAggregator;
            // The payload is ignored and the getter re-reads UserSettings. Because this class's
            // own ShowOnlyMyTasks setter publishes the same event, a change made here raises
            // PropertyChanged for it twice.
            _EventAggregator.GetEvent<ShowOnlyMyTasksSettingChanged>().Subscribe(b => OnPropertyChanged("ShowOnlyMyTasks"));
        }

		string _FirstName;
		public string FirstName
		{
			get { return _FirstName; }
			set
			{
				if (_FirstName != value)
				{
					_FirstName = value;
                    OnPropertyChanged("FirstName");
				}
			}
		}

        string _LastName;
		public string LastName
		{
			get { return _LastName; }
			set
			{
				if (_LastName != value)
				{
					_LastName = value;
                    OnPropertyChanged("LastName");
				}
			}
		}

        /// <summary>
        /// Raised only by the Email setter, with the new address as sender; EmailSetter never
        /// raises it.
        /// </summary>
        public event EventHandler EmailChangedEvent;

        /// <summary>
        /// Write-only path that skips the equality check and EmailChangedEvent, so a value loaded
        /// this way still updates the Email binding but reaches no change listener.
        /// </summary>
        public string EmailSetter
        {
            set {
                _Email = value;
                OnPropertyChanged("Email");
			}
        }

        string _Email;
		public string Email
		{
			get { return _Email; }
			set
			{
				if (_Email != value)
				{
					_Email = value;
					OnPropertyChanged("Email");
					// Sender is the new string, not this view model, so handlers read the address
					// from sender.
					if (EmailChangedEvent != null)
						EmailChangedEvent(value, EventArgs.Empty);
				}
			}
		}

        bool _IsEmailNotValid;
		public bool IsEmailNotValid
		{
			get { return _IsEmailNotValid; }
			set
			{
				if (_IsEmailNotValid != value)
				{
					_IsEmailNotValid = value;
					OnPropertyChanged("IsEmailNotValid");
				}
			}
		}

        /// <summary>
        /// Held independently of FirstName and LastName; nothing in this class derives one from the
        /// others.
        /// </summary>
        string _Name;
		public string Name
		{
			get { return _Name; }
			set
			{
				if (_Name != value)
				{
					_Name = value;
                    OnPropertyChanged("Name");
				}
			}
		}

        string _PhotoPath;
		public string PhotoPath
		{
			get { return _PhotoPath; }
			set
			{
				if (_PhotoPath != value)
				{
					_PhotoPath = value;
                    OnPropertyChanged("PhotoPath");
				}
			}
		}

        ICommand _ChoosePhotoCommand;
		public ICommand ChoosePhotoCommand
		{
			get { return _ChoosePhotoCommand; }
			set
			{
                if (_ChoosePhotoCommand != value)
				{
					_ChoosePhotoCommand = value;
                    OnPropertyChanged("ChoosePhotoCommand");
				}
			}
		}
                
        ICommand _CancelCropCommand;
		public ICommand CancelCropCommand
		{
			get { return _CancelCropCommand; }
			set
			{
                if (_CancelCropCommand != value)
				{
					_CancelCropCommand = value;
                    OnPropertyChanged("CancelCropCommand");
				}
			}
		}

        /// <summary>
        /// The crop properties below are plain bindable values; this class does no geometry, so
        /// whoever runs the crop commands computes and assigns them.
        /// </summary>
        Point _CropCoordinates;
		public Point CropCoordinates
		{
			get { return _CropCoordinates; }
			set
			{
				if (_CropCoordinates != value)
				{
					_CropCoordinates = value;
                    OnPropertyChanged("CropCoordinates");
				}
			}
		}

        Point _ViewPhotoSize;
		public Point ViewPhotoSize
		{
			get { return _ViewPhotoSize; }
			set
			{
				if (_ViewPhotoSize != value)
				{
					_ViewPhotoSize = value;
                    OnPropertyChanged("ViewPhotoSize");
				}
			}
		}

        int _CroppRectangleViewSize;
		public int CroppRectangleViewSize
		{
			get { return _CroppRectangleViewSize; }
			set
			{
				if (_CroppRectangleViewSize != value)
				{
					_CroppRectangleViewSize = value;
                    OnPropertyChanged("CroppRectangleViewSize");
				}
			}
		}

        int _CropRectangleSize;
		public int CropRectangleSize
		{
            get { return _CropRectangleSize; }
			set
			{
                if (_CropRectangleSize != value)
				{
                    _CropRectangleSize = value;
                    OnPropertyChanged("CropRectangleSize");
				}
			}
		}

        int _ChangeRectangleSize;
		public int ChangeRectangleSize
		{
            get { return _ChangeRectangleSize; }
			set
			{
                if (_ChangeRectangleSize != value)
				{
                    _ChangeRectangleSize = value;
                    OnPropertyChanged("ChangeRectangleSize");
				}
			}
		}

        string _CropRectangleSizeText;
		public string CropRectangleSizeText
		{
            get { return _CropRectangleSizeText; }
			set
			{
                if (_CropRectangleSizeText != value)
				{
                    _CropRectangleSizeText = value;
                    OnPropertyChanged("CropRectangleSizeText");
				}
			}
		}

        ICommand _CropCommand;
		public ICommand CropCommand
		{
			get { return _CropCommand; }
			set
			{
                if (_CropCommand != value)
				{
					_CropCommand = value;
                    OnPropertyChanged("CropCommand");
				}
			}
		}

        /// <summary>
        /// Doubles are compared exactly, so even a rounding-level difference counts as a change and
        /// notifies.
        /// </summary>
        double _TopBorderHeight;
		public double TopBorderHeight
		{
			get { return _TopBorderHeight; }
			set
			{
				if (_TopBorderHeight != value)
				{
					_TopBorderHeight = value;
                    OnPropertyChanged("TopBorderHeight");
				}
			}
		}
                
        double _LeftBorderWidth;
		public double LeftBorderWidth
		{
			get { return _LeftBorderWidth; }
			set
			{
				if (_LeftBorderWidth != value)
				{
					_LeftBorderWidth = value;
                    OnPropertyChanged("LeftBorderWidth");
				}
			}
		}
                
        double _LeftBorderHeight;
		public double LeftBorderHeight
		{
			get { return _LeftBorderHeight; }
			set
			{
				if (_LeftBorderHeight != value)
				{
					_LeftBorderHeight = value;
                    OnPropertyChanged("LeftBorderHeight");
				}
			}
		}

        /// <summary>
        /// Same exact comparison as the doubles, on a float.
        /// </summary>
        float _SizeCoefficient;
		public float SizeCoefficient
		{
			get { return _SizeCoefficient; }
			set
			{
				if (_SizeCoefficient != value)
				{
					_SizeCoefficient = value;
                    OnPropertyChanged("SizeCoefficient");
				}
			}
		}

        bool _ShowSavePhotoDialog;
		public bool ShowSavePhotoDialog
		{
			get { return _ShowSavePhotoDialog; }
			set
			{
				if (_ShowSavePhotoDialog != value)
				{
					_ShowSavePhotoDialog = value;
					OnPropertyChanged("ShowSavePhotoDialog");
				}
			}
		}

        /// <summary>
        /// ImageSource values are compared by reference, so a new image object with the same pixels
        /// still notifies; the same holds for UserPhoto.
        /// </summary>
        ImageSource _CroppedImage;
		public ImageSource CroppedImage
		{
			get { return _CroppedImage; }
			set
			{
				if (_CroppedImage != value)
				{
					_CroppedImage = value;
					OnPropertyChanged("CroppedImage");
				}
			}
		}

        ICommand _CropAgainCommand;
		public ICommand CropAgainCommand
		{
			get { return _CropAgainCommand; }
			set
			{
				if (_CropAgainCommand != value)
				{
					_CropAgainCommand = value;
					OnPropertyChanged("CropAgainCommand");
				}
			}
		}

        ICommand _SaveCroppedPhotoCommand;
		public ICommand SaveCroppedPhotoCommand
		{
			get { return _SaveCroppedPhotoCommand; }
			set
			{
				if (_SaveCroppedPhotoCommand != value)
				{
					_SaveCroppedPhotoCommand = value;
					OnPropertyChanged("SaveCroppedPhotoCommand");
				}
			}
		}

        ImageSource _UserPhoto;
		public ImageSource UserPhoto
		{
			get { return _UserPhoto; }
			set
			{
				if (_UserPhoto != value)
				{
					_UserPhoto = value;
					OnPropertyChanged("UserPhoto");
				}
			}
		}

        /// <summary>
        /// Starts true while the other flags start false, so assigning true before any other change
        /// raises no notification.
        /// </summary>
        bool _IsDefaultUserPhoto = true;
		public bool IsDefaultUserPhoto
		{
			get { return _IsDefaultUserPhoto; }
			set
			{
				if (_IsDefaultUserPhoto != value)
				{
					_IsDefaultUserPhoto = value;
					OnPropertyChanged("IsDefaultUserPhoto");
				}
			}
		}

        ICommand _ChangeUserPhotoCommand;
		public ICommand ChangeUserPhotoCommand
		{
			get { return _ChangeUserPhotoCommand; }
			set
			{
				if (_ChangeUserPhotoCommand != value)
				{
					_ChangeUserPhotoCommand = value;
					OnPropertyChanged("ChangeUserPhotoCommand");
				}
			}
		}

        /// <summary>
        /// Nothing here keeps ShowPhotoCrooper, ShowPhotoInfo and ShowSavePhotoDialog consistent
        /// with each other; the code driving the crop steps sets each one.
        /// </summary>
        bool _ShowPhotoCrooper;
		public bool ShowPhotoCrooper
		{
			get { return _ShowPhotoCrooper; }
			set
			{
				if (_ShowPhotoCrooper != value)
				{
					_ShowPhotoCrooper = value;
					OnPropertyChanged("ShowPhotoCrooper");
				}
			}
		}

        bool _ShowPhotoInfo;
		public bool ShowPhotoInfo
		{
			get { return _ShowPhotoInfo; }
			set
			{
				if (_ShowPhotoInfo != value)
				{
					_ShowPhotoInfo = value;
					OnPropertyChanged("ShowPhotoInfo");
				}
			}
		}

        int _ImageWidth;
		public int ImageWidth
		{
			get { return _ImageWidth; }
			set
			{
				if (_ImageWidth != value)
				{
					_ImageWidth = value;
					OnPropertyChanged("ImageWidth");
				}
			}
		}

        ICommand _IncreaseRectangleSize;
		public ICommand IncreaseRectangleSize
		{
			get { return _IncreaseRectangleSize; }
			set
			{
				if (_IncreaseRectangleSize != value)
				{
					_IncreaseRectangleSize = value;
					OnPropertyChanged("IncreaseRectangleSize");
				}
			}
		}
                
        ICommand _DecreaseRectangleSize;
		public ICommand DecreaseRectangleSize
		{
			get { return _DecreaseRectangleSize; }
			set
			{
				if (_DecreaseRectangleSize != value)
				{
					_DecreaseRectangleSize = value;
					OnPropertyChanged("DecreaseRectangleSize");
				}
			}
		}

        /// <summary>
        /// Kept only in this instance, unlike the preferences further down that live in
        /// UserSettings.
        /// </summary>
        bool _ShowTaskBarStatus;
		public bool ShowTaskBarStatus
		{
			get { return _ShowTaskBarStatus; }
			set
			{
				if (_ShowTaskBarStatus != value)
				{
					_ShowTaskBarStatus = value;
					OnPropertyChanged("ShowTaskBarStatus");
				}
			}
		}

        ICommand _SetDefaultUserImageCommand;
		public ICommand SetDefaultUserImageCommand
		{
			get { return _SetDefaultUserImageCommand; }
			set
			{
				if (_SetDefaultUserImageCommand != value)
				{
					_SetDefaultUserImageCommand = value;
					OnPropertyChanged("SetDefaultUserImageCommand");
				}
			}
		}

		/// <summary>
		/// Unlike the other evented setters, this one raises its event before PropertyChanged, with
		/// the boxed int as sender; ShowFilteredOutTasks below uses the same order.
		/// </summary>
		public event EventHandler InactivityTimeoutChangeEvent;
		int _InactivityTimeout;
		public int InactivityTimeout
		{
			get { return _InactivityTimeout; }
			set
			{
				if (_InactivityTimeout != value)
				{
					_InactivityTimeout = value;
					if(InactivityTimeoutChangeEvent != null)
						InactivityTimeoutChangeEvent(value, new EventArgs());
					OnPropertyChanged("InactivityTimeout");
				}
			}
		}

		public event EventHandler ShowFilteredOutTasksChangeEvent;
		bool _ShowFilteredOutTasks;
		public bool ShowFilteredOutTasks
		{
			get { return _ShowFilteredOutTasks; }
			set
			{
				if (_ShowFilteredOutTasks != value)
				{
					_ShowFilteredOutTasks = value;
					if(ShowFilteredOutTasksChangeEvent != null)
						ShowFilteredOutTasksChangeEvent(value, new EventArgs());
					OnPropertyChanged("ShowFilteredOutTasks");
				}
			}
		}

        public event EventHandler ShowEstimateDialogChangedEvent;

        /// <summary>
        /// ShowEstimateDialog, PromptAboutUpdates and EnableAnalytics notify the binding first and
        /// then raise their event with the boxed bool as sender.
        /// </summary>
        bool _ShowEstimateDialog;
		public bool ShowEstimateDialog
		{
			get { return _ShowEstimateDialog; }
			set
			{
				if (_ShowEstimateDialog != value)
				{
					_ShowEstimateDialog = value;
					OnPropertyChanged("ShowEstimateDialog");
					if (ShowEstimateDialogChangedEvent != null)
						ShowEstimateDialogChangedEvent(value, EventArgs.Empty);
				}
			}
		}

        public event EventHandler PromptAboutUpdatesEvent;

        bool _PromptAboutUpdates;
		public bool PromptAboutUpdates
		{
			get { return _PromptAboutUpdates; }
			set
			{
				if (_PromptAboutUpdates != value)
				{
					_PromptAboutUpdates = value;
					OnPropertyChanged("PromptAboutUpdates");
					if (PromptAboutUpdatesEvent != null)
						PromptAboutUpdatesEvent(value, EventArgs.Empty);
				}
			}
		}
        
        public event EventHandler EnableAnalyticsEvent;

        bool _EnableAnalytics;
		public bool EnableAnalytics
		{
			get { return _EnableAnalytics; }
			set
			{
				if (_EnableAnalytics != value)
				{
					_EnableAnalytics = value;
					OnPropertyChanged("EnableAnalytics");
					if (EnableAnalyticsEvent != null)
						EnableAnalyticsEvent(value, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// No copy is kept here: the getter and the equality check go straight to UserSettings, so
		/// a change made elsewhere shows only after PropertyChanged is raised for this name.
		/// </summary>
		public int SelectedStartupOption
		{
			get
            {
                return UserSettings.SelectedStartupOption;
            }
			set
			{
                if (UserSettings.SelectedStartupOption != value)
				{
                    UserSettings.SelectedStartupOption = value;
					OnPropertyChanged("SelectedStartupOption");
				}
			}
		}

		public bool ShowTaskID
		{
			get
            {
                return UserSettings.ShowTaskID;
            }
			set
			{
                if (UserSettings.ShowTaskID != value)
				{
                    // Publishes before writing UserSettings, so a synchronous subscriber that
                    // reads UserSettings.ShowTaskID still sees the old value and should use the
                    // payload instead.
                    _EventAggregator.GetEvent<TaskIdVisibilityChangedEvent>().Publish(value);
                    UserSettings.ShowTaskID = value;
                    OnPropertyChanged("ShowTaskID");
				}
			}
		}

        /// <summary>
        /// Raises no change notification, so replacing the array after the view binds is not picked
        /// up.
        /// </summary>
        public string[] StartupOptions { get; set; }

        /// <summary>
        /// Compared by reference; adding or removing items in the same list raises nothing.
        /// </summary>
        List<string> _Languages;
		public List<string> Languages
		{
			get { return _Languages; }
			set
			{
				if (_Languages != value)
				{
					_Languages = value;
					OnPropertyChanged("Languages");
				}
			}
		}

        string _SelectedLanguage;
        /// <summary>
        /// Write-only path that records the language and notifies SelectedLanguage without calling
        /// SetLanguageAndRestart, so setting it triggers no restart.
        /// </summary>
        public string SelectedLanguageModel
        {
            set {
				_SelectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
			}
        }
		public string SelectedLanguage
		{
            get { return _SelectedLanguage; }
			set
            {
                if (_SelectedLanguage != value)
                {
                    // The field changes only when SetLanguageAndRestart returns true; on false the
                    // old language stays and no notification is raised.
                    if (ResourceManager.Current.SetLanguageAndRestart(value))
                    {
                        _SelectedLanguage = value;
                        OnPropertyChanged("SelectedLanguage");
                    }
                }
            }
		}

        /// <summary>
        /// Bound under this name but stored in UserSettings.IsAutoUploadAttachments.
        /// </summary>
        public bool IsFileAutoUploadEnabled
        {
            get { return UserSettings.IsAutoUploadAttachments; }
            set
            {
                if (UserSettings.IsAutoUploadAttachments != value)
                {
                    UserSettings.IsAutoUploadAttachments = value;
                    OnPropertyChanged("IsFileAutoUploadEnabled");
                }
            }
        }

        public bool IsSpellCheckEnabled
        {
            get { return UserSettings.IsSpellCheckEnabled; }
            set
            {
                if (UserSettings.IsSpellCheckEnabled != value)
                {
                    UserSettings.IsSpellCheckEnabled = value;
                    OnPropertyChanged("IsSpellCheckEnabled");
                }
            }
        }

        public bool IsAutoAssignEnabled
        {
            get { return UserSettings.IsAutoAssignEnabled; }
            set 
            {
                if (UserSettings.IsAutoAssignEnabled != value)
                {
                    UserSettings.IsAutoAssignEnabled = value;
                    OnPropertyChanged("IsAutoAssignEnabled");
                }
            }
        }

        /// <summary>
        /// Stored in UserSettings.IsAutoStart; this class only records the flag and notifies.
        /// </summary>
        public bool EnableAutoStart
        {
            get { return UserSettings.IsAutoStart; }
            set
            {
                if (UserSettings.IsAutoStart != value)
                {
                    UserSettings.IsAutoStart = value;
                    OnPropertyChanged("EnableAutoStart");
                }
            }
        }

        public bool ShowOnlyMyTasks
        {
            get { return UserSettings.ShowOnlyMyTasks; }
            set
            {
                if (UserSettings.ShowOnlyMyTasks != value)
                {
                    UserSettings.ShowOnlyMyTasks = value;
                    OnPropertyChanged("ShowOnlyMyTasks");
                    _EventAggregator.GetEvent<ShowOnlyMyTasksSettingChanged>().Publish(value);
                }
            }
        }

        /// <summary>
        /// HideEmptyRows, PinFirstSection, ShowCategoryColors and FullCategoryPath all store,
        /// notify, then publish, so a subscriber already finds the new value in UserSettings,
        /// unlike with ShowTaskID.
        /// </summary>
        public bool HideEmptyRows
        {
            get { return UserSettings.HideEmptyRows; }
            set
            {
                if (UserSettings.HideEmptyRows != value)
                {
                    UserSettings.HideEmptyRows = value;
                    OnPropertyChanged("HideEmptyRows");
                    _EventAggregator.GetEvent<HideEmptyRowsSettingChanged>().Publish(value);
                }
            }
        }
        public bool PinFirstSection
        {
            get { return UserSettings.PinFirstSection; }
            set
            {
                if (UserSettings.PinFirstSection != value)
                {
                    UserSettings.PinFirstSection = value;
                    OnPropertyChanged("PinFirstSection");
                    _EventAggregator.GetEvent<PinFirstSectionSettingChanged>().Publish(value);
                }
            }
        }

        public bool ShowCategoryColors
        {
            get { return UserSettings.ShowCategoryColors; }
            set
            {
                if (UserSettings.ShowCategoryColors != value)
                {
                    UserSettings.ShowCategoryColors = value;
                    OnPropertyChanged("ShowCategoryColors");
                    _EventAggregator.GetEvent<ShowCategoryColorsChanged>().Publish(value);
                }
            }
        }

        /// <summary>
        /// Stored in UserSettings.ShowFullCategoryPath.
        /// </summary>
        public bool FullCategoryPath
        {
            get { return UserSettings.ShowFullCategoryPath; }
            set
            {
                if (UserSettings.ShowFullCategoryPath != value)
                {
                    UserSettings.ShowFullCategoryPath = value;
                    OnPropertyChanged("FullCategoryPath");
                    _EventAggregator.GetEvent<FullCategoryPathSettingChanged>().Publish(value);
                }
            }
        }

        /// <summary>
        /// AlwaysFirstRow, AllowBlockedTaskMove and IsDarkTheme are stored and notified only;
        /// nothing is published, so other components see the change when they next read
        /// UserSettings.
        /// </summary>
        public bool AlwaysFirstRow
        {
            get { return UserSettings.AlwaysFirstRow; }
            set
            {
                if (UserSettings.AlwaysFirstRow != value)
                {
                    UserSettings.AlwaysFirstRow = value;
                    OnPropertyChanged("AlwaysFirstRow");
                }
            }
        }

        public bool AllowBlockedTaskMove
        {
            get { return UserSettings.AllowBlockedTaskMove; }
            set
            {
                if (UserSettings.AllowBlockedTaskMove != value)
                {
                    UserSettings.AllowBlockedTaskMove = value;
                    OnPropertyChanged("AllowBlockedTaskMove");
                }
            }
        }

        /// <summary>
        /// Only the stored flag changes; nothing in this class applies the theme.
        /// </summary>
        public bool IsDarkTheme
        {
            get { return UserSettings.IsDarkTheme; }
            set
            {
                if (UserSettings.IsDarkTheme != value)
                {
                    UserSettings.IsDarkTheme = value;
                    OnPropertyChanged("IsDarkTheme");
                }
            }
        }
    }
}
