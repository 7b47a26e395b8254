using System;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Information of event when <see cref="KeyBase.IsPressed"/> is modified.
    /// </summary>
    public class IsPressedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="IsPressedChangedEventArgs"/> class.
        /// </summary>
        /// <param name="isPressed">Tell if the key has been pressed.</param>
        public IsPressedChangedEventArgs(bool isPressed)
        {
            // Captures the state at the moment of the change, so handlers see the value that was
            // set even if it changes again later.
            IsPressed = isPressed;
        }

        /// <summary>
        /// Gets the information of "IsPressed" value.
        /// </summary>
        public bool IsPressed { get; private set; }
    }
}
