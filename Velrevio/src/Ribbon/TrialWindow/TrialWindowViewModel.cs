/*
 * Bindable state for the trial notice: the day count, expiry date, a near-end flag and the four
 * button commands. Every setter raises PropertyChanged only when the value actually changes, so
 * assigning the current value is silent.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Ribbon.Services;
using Velrevio.Utils;
using Microsoft.Licensing;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace Velrevio.Ribbon.TrialWindow
{
	public class TrialWindowViewModel : ViewModel
	{
        ICommand _ContinueCommand;
		public ICommand ContinueCommand
		{
			get { return _ContinueCommand; }
			set
			{
				if (_ContinueCommand != value)
				{
					_ContinueCommand = value;
					OnPropertyChanged("ContinueCommand");
				}
			}
		}
        ICommand _ActivateCommand;
		public ICommand ActivateCommand
		{
			get { return _ActivateCommand; }
			set
			{
				if (_ActivateCommand != value)
				{
					_ActivateCommand = value;
					OnPropertyChanged("ActivateCommand");
				}
			}
		}

        int _DaysLeft;
		public int DaysLeft
        { 
			get { return _DaysLeft; }
			set
			{
				if (_DaysLeft != value)
				{
					_DaysLeft = value;
                    // Nine or fewer days counts as near the end, e.g. 9 gives true and 10 gives
                    // false. The flag is recomputed only when DaysLeft really changes, so
                    // assigning the value already held, including the initial 0, leaves it as it
                    // was.
                    TrialPeriodEnds = value <= 9;
					OnPropertyChanged("DaysLeft");
				}
			}
        }
        DateTime _ExpirationDate;
		public DateTime ExpirationDate
		{
			get { return _ExpirationDate; }
			set
			{
				if (_ExpirationDate != value)
				{
					_ExpirationDate = value;
					OnPropertyChanged("ExpirationDate");
				}
			}
		}
        ICommand _BuyCommand;
		public ICommand BuyCommand
		{
			get { return _BuyCommand; }
			set
			{
				if (_BuyCommand != value)
				{
					_BuyCommand = value;
					OnPropertyChanged("BuyCommand");
				}
			}
		}
        ICommand _ContinuePersonalCommand;
		public ICommand ContinuePersonalCommand
		{
			get { return _ContinuePersonalCommand; }
			set
			{
				if (_ContinuePersonalCommand != value)
				{
					_ContinuePersonalCommand = value;
					OnPropertyChanged("ContinuePersonalCommand");
				}
			}
		}

        /// <summary>
        /// Besides DaysLeft, anything can assign this directly, so it can disagree with the day
        /// count.
        /// </summary>
        bool _TrialPeriodEnds;
		public bool TrialPeriodEnds
		{
			get { return _TrialPeriodEnds; }
			set
			{
				if (_TrialPeriodEnds != value)
				{
					_TrialPeriodEnds = value;
					OnPropertyChanged("TrialPeriodEnds");
				}
			}
		}
    }
}
