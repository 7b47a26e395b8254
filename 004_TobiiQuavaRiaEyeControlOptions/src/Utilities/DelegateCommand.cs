/*
 * ICommand implementations built from delegates. The non-generic form ignores its parameter and
 * wraps a parameterless action, and the one-type form casts the parameter to T1; both always allow
 * execution. The two-type form casts to T1 for Execute and to T2 for CanExecute, remembers the
 * last CanExecute answer, and raises CanExecuteChanged only when that answer changes.
 */
using System;
using System.Windows.Input;

namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    public class DelegateCommand : DelegateCommand<object, bool>
    {
        public DelegateCommand(Action executeAction)
            : base(obj => executeAction())
        {
        }
    }

    public class DelegateCommand<T1> : DelegateCommand<T1, bool>
    {
        public DelegateCommand(Action<T1> executeAction) : base(executeAction)
        {
        }
    }

    public class DelegateCommand<T1, T2> : ICommand
    {
        private readonly Func<T2, bool> _canExecuteFunction;
        private readonly Action<T1> _executeAction;
        /// <summary>
        /// True when no predicate was given; CanExecute then returns true without casting or
        /// calling anything.
        /// </summary>
        private bool _alwaysReturnTrue;
        /// <summary>
        /// Starts true, so the first false answer from the predicate raises CanExecuteChanged.
        /// </summary>
        private bool _canExecute = true;

        public DelegateCommand(Action<T1> executeAction)
        {
            _executeAction = executeAction;
            _alwaysReturnTrue = true;
        }

        public DelegateCommand(Action<T1> executeAction, Func<T2, bool> canExecuteFunction)
            : this(executeAction)
        {
            _canExecuteFunction = canExecuteFunction;
            _alwaysReturnTrue = canExecuteFunction == null;
        }

        public event EventHandler CanExecuteChanged;

        #region ICommand Members

        public void Execute(object parameter)
        {
            try
            {
                T1 typedParameter = (T1)parameter;
                _executeAction.Invoke(typedParameter);
            }
            catch (InvalidCastException invalidType)
            {
                // A parameter that cannot be cast to T1 surfaces as an ArgumentException, with the
                // cast failure as its inner exception.
                throw new ArgumentException("Supplied parameter is not of the correct type.", invalidType);
            }
        }

        public bool CanExecute(object parameter)
        {
            if (_alwaysReturnTrue)
            {
                return true;
            }

            try 
            { 
                T2 typedParameter = (T2)parameter;
                bool result = _canExecuteFunction.Invoke(typedParameter);

                // Example: predicate answers of true, false, false, true raise the event on the
                // second and fourth calls only.
                if (result != _canExecute)
                {
                    _canExecute = result;
                    OnCanExecuteChanged(EventArgs.Empty);
                }
                return _canExecute;
            }
            catch (InvalidCastException invalidType)
            {
                throw new ArgumentException("Supplied parameter is not of the correct type.", invalidType);
            }
        }

        public void OnCanExecuteChanged(EventArgs e)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null) handler(this, e);
        }
        #endregion
    }
}
