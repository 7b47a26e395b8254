using System;
using System.Windows;
using System.Windows.Input;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    /// <summary>
    /// Fires Triggered with Nil whenever the given key goes down on the target element, including
    /// auto-repeat key-downs. The handler on the element is removed when the trigger is disposed.
    /// </summary>
    public class KeyTrigger : DisposableBase, ITrigger
    {
        private readonly Key _key;
        private readonly IInputElement _targetElement;

        public KeyTrigger(IInputElement targetElement, Key key)
        {
            _key = key;
            _targetElement = targetElement;
            targetElement.KeyDown += KeyDown;
        }

        public event EventHandler<TriggeredEventArgs> Triggered;

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _targetElement.KeyDown -= KeyDown;
            }
        }

        private void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == _key)
            {
                var handler = Triggered;
                if (handler != null)
                {
                    handler.Invoke(this, new TriggeredEventArgs(new Nil()));
                }
            }
        }
    }
}
