using System;
using Tobii.GazeSelection.InputMethods.GameController;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    /// <summary>
    /// Interface for the switch input methods.
    /// </summary>
    public interface ISwitchInput : IDisposable
    {
        /// <summary>
        /// A value indicating whether input is enabled.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Adds a handler for switch events.
        /// </summary>
        /// <param name="handler">
        /// The handler.
        /// </param>
        void AddEventHandler(EventHandler<InputDeviceEventArgs> handler);

        /// <summary>
        /// Remove handler for switch events.
        /// </summary>
        /// <param name="handler">
        /// The handler.
        /// </param>
        void RemoveEventHandler(EventHandler<InputDeviceEventArgs> handler);
    }
}
