/*
 * Wraps delegates as WPF ICommand objects in three layers: the parameterless and object-typed
 * classes forward to DelegateCommand<T, U>, which casts the untyped command parameter to T for
 * execution and to U for the can-execute test. CanExecute also remembers its last answer and
 * raises CanExecuteChanged itself whenever that answer flips, so listeners hear of a change only
 * when a query sees it.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Tobii.GazeSelection.Common
{
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action<object> executeAction)
            : base(executeAction)
        {
        }

        /// <summary>
        /// The command parameter is ignored; the wrapping lambda discards it and calls the
        /// parameterless action.
        /// </summary>
        public DelegateCommand(Action executeAction)
            : this(param => executeAction())
        {
        }
    }

    /// <summary>
    /// U is object here, so the can-execute cast succeeds for any reference and the default
    /// always-true test applies.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommand<T, object>
    {
        public DelegateCommand(Action<T> executeAction)
            : base(executeAction)
        {
        }
    }

    /// <summary>
    /// A version of DelegateCommand that has generic parameters. All default values for standard DelegateCommand have generic equivalents
    /// </summary>
    /// <typeparam name="T">The type of the CommandParameter for the Execute method</typeparam>
    /// <typeparam name="U">The type of the CommandParameter for the CanExecute method</typeparam>
    public class DelegateCommand<T, U> : ICommand
    {
        private readonly Func<U, bool> _canExecuteFunction;
        private readonly Action<T> _executeAction;
        private bool _canExecute = true;

        public DelegateCommand(Action<T> executeAction)
        {
            Debug.Assert(executeAction != null);

            _executeAction = executeAction;
            _canExecuteFunction = AlwaysReturnTrueFunction;
        }

        public DelegateCommand(Action<T> executeAction, Func<U, bool> canExecuteFunction)
            : this(executeAction)
        {
            _canExecuteFunction = canExecuteFunction;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // An InvalidCastException thrown inside the action itself is caught here as well
                // and surfaces as the same ArgumentException.
                var castParameter = (T) parameter;
                _executeAction(castParameter);
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Supplied parameter is not of the correct type.", ex);
            }
        }

        public bool CanExecute(object parameter)
        {
            try
            {
                var castParameter = (U) parameter;
                var canExecute = _canExecuteFunction(castParameter);
                // _canExecute starts true, so the first query that returns false raises
                // CanExecuteChanged; a handler that calls CanExecute again gets the same result
                // and no second event.
                if (canExecute != _canExecute)
                {
                    _canExecute = canExecute;
                    OnCanExecuteChanged(EventArgs.Empty);
                }
                return _canExecute;
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Supplied parameter is not of the correct type.", ex);
            }
        }

        #endregion

        public void OnCanExecuteChanged(EventArgs e)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static readonly Func<U, bool> AlwaysReturnTrueFunction = param => true;
    }
}
