using System;

namespace Tobii.GazeSelection.Common.InputArgument
{
    /// <summary>
    /// An object which subscribes for and processes arguments sent from outside of the thread in which this
    /// object is running.
    /// </summary>
    public interface IInputArgumentsReader : IDisposable
    {
        event EventHandler<InputArgumentsReceivedEventArgs> NewInputArgumentReceived;

        /// <summary>
        /// Starts listening; NewInputArgumentReceived is raised only after Start has been called.
        /// </summary>
        void Start();
    }
}
