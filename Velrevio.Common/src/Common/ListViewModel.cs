using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Velrevio.Common
{
  /// <summary>
  /// This class provides a more problem specific interface for using the <see cref="ObservableCollection{T}"/> class for view models.<br/>
  /// Because this class extends <see cref="ObservableCollection{T}"/> it can be exposed directly as a property and used in
  /// direct bindings for the UI.
  /// </summary>
  public class ListViewModel<T> : ObservableCollection<T>
  {
    
    #region Constructor
    public ListViewModel()
        : base()
    {
    }

    public ListViewModel(IEnumerable<T> collection)
      : base(collection)
    {
    }
    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Raises the PropertyChanged event that ObservableCollection already provides, using only a
    /// property name.
    /// </summary>
    protected void OnPropertyChanged(string name)
    {
      OnPropertyChanged(new PropertyChangedEventArgs(name));
    }
    #endregion
  }
}
