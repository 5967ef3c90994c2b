/*
 * One named group of template rows for binding, where GroupName stores a resource key and its
 * getter returns the localized text for that key.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using System.Collections.ObjectModel;

namespace Velrevio.Ribbon.TemplateSelector
{
	public class TemplateGroupViewModel : ViewModel
	{
		private string _GroupName;
		public string GroupName
		{
			set
			{
				if (_GroupName != value)
				{
					_GroupName = value;
					OnPropertyChanged("GroupName");
				}
			}
			// The setter compares against the stored key, not against this localized text.
			get { return ResourceManager.Current.GetString(_GroupName); }
		}

		private ObservableCollection<TemplateViewModel> _Templates;
		public ObservableCollection<TemplateViewModel> Templates
		{
			set
			{
				if (_Templates != value)
				{
					_Templates = value;
					OnPropertyChanged("Templates");
				}
			}
			get { return _Templates; }
		}

	}


}
