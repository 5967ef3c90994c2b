using System;
using System.ComponentModel;
using Microsoft.Practices.Prism.Commands;

namespace Velrevio.Common
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the named property.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A command over an action and an optional can-execute test.
    /// </summary>
    public class Command<T> : DelegateCommand<T>
    {
        public Command(Action<T> executeMethod) : base(executeMethod) { }

        public Command(Action<T> executeMethod, Func<T, bool> canExecuteMethod) : base(executeMethod, canExecuteMethod) { }
    }
}
