/*
 * Holds one exception for an error event of the scanner worker; it is set once in the constructor
 * and is only readable afterwards.
 */
using System;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// Event args for scanner worker error event.
    /// </summary>
    public sealed class ScrollableScannerWorkerErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the exception.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ScrollableScannerWorkerErrorEventArgs class.
        /// </summary>
        /// <param name="exception">The exception that occurred.</param>
        public ScrollableScannerWorkerErrorEventArgs(Exception exception)
        {
            // There is no null check, so a null exception is stored as given.
            Exception = exception;
        }
    }
}
