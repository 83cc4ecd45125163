/*
 * Implements ICommand from delegates. CanExecute calls the predicate, or allows every call when
 * none is given, and Execute runs the action only when CanExecute agrees. The non-generic form
 * ignores the parameter.
 */
using System;
using System.Windows.Input;

namespace FTM.Shared
{
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Convert(parameter));

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(Convert(parameter));
            }
        }

        /// <summary>
        /// The command never raises CanExecuteChanged on its own, so listeners learn of a change
        /// only through this call.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, System.EventArgs.Empty);

        /// <summary>
        /// A parameter that is not a T, including null, becomes default(T), so a value-type command
        /// receives 0 or false instead of failing a cast.
        /// </summary>
        private static T Convert(object parameter) => parameter is T t ? t : default(T);
    }
}
