// Stand-in for Xamarin.Forms' Command: ICommand over delegates with CanExecute.
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        /// <summary>
        /// A null canExecute is accepted here and leaves the command always executable;
        /// Xamarin.Forms throws ArgumentNullException.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute; }
        public Command(Action execute, Func<bool> canExecute) : this(execute) { if (canExecute != null) _canExecute = o => canExecute(); }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
    }
}
