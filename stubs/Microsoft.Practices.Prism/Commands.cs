// Stand-in for Microsoft.Practices.Prism 4 commands (Microsoft.Practices.Prism.Commands), written
// from the project's calls. CanExecuteChanged follows CommandManager.RequerySuggested, because the
// project refreshes its commands with CommandManager.InvalidateRequerySuggested.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// Prism 4 raises this only when RaiseCanExecuteChanged is called, not on CommandManager
        /// requeries.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { FollowRequery(value, true); }
            remove { FollowRequery(value, false); }
        }

        static void FollowRequery(EventHandler handler, bool add)
        {
            try
            {
                HookRequery(handler, add);
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
                // No WPF PresentationCore (for example tests under Mono): nothing to follow.
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void HookRequery(EventHandler handler, bool add)
        {
            if (add) CommandManager.RequerySuggested += handler;
            else CommandManager.RequerySuggested -= handler;
        }

        protected abstract bool CanExecuteParameter(object parameter);
        protected abstract void ExecuteParameter(object parameter);

        bool ICommand.CanExecute(object parameter) => CanExecuteParameter(parameter);
        void ICommand.Execute(object parameter) => ExecuteParameter(parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action executeMethod;
        readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public bool CanExecute() => canExecuteMethod();
        public void Execute() => executeMethod();

        protected override bool CanExecuteParameter(object parameter) => CanExecute();
        protected override void ExecuteParameter(object parameter) => Execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> executeMethod;
        readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, o => true)
        {
        }

        /// <summary>
        /// Prism 4 throws InvalidCastException here when T is a value type other than Nullable;
        /// this stub accepts any T and passes default(T) for a null parameter.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public bool CanExecute(T parameter) => canExecuteMethod(parameter);
        public void Execute(T parameter) => executeMethod(parameter);

        protected override bool CanExecuteParameter(object parameter) => CanExecute(parameter == null ? default(T) : (T)parameter);
        protected override void ExecuteParameter(object parameter) => Execute(parameter == null ? default(T) : (T)parameter);
    }
}
