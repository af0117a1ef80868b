using System;
using System.Windows.Input;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other
    /// objects by invoking delegates. The default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Predicate<object> _canExecute;
        readonly Action<object> _execute;

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }


        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // execute is not checked for null; a null delegate only fails when Execute runs.
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion
        #region Events
        /// <summary>
        /// This function may be uesd to invokes the function when the need arises
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Hooks WPF's global requery event, so CanExecute is re-evaluated on any
            // command-manager requery rather than on a change in this command.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }//event CanExecuteChanged

        #endregion
        #region ICommand Members

        /// <summary>
        /// Determines whether this <see cref="RelayCommand"/> can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>True if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always run.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Executes the <see cref="RelayCommand"/> on the current command target.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }//RelayCommand
}//namespace
