using System;

namespace Tobii.GazeSelection.Common
{
    public interface ITaskbarVisibilityMonitor
    {
        /// <summary>
        /// The setter sits alongside RequestTaskbarVisibilityChange, which only raises an event.
        /// The subscriber that acts on the request reports the outcome through
        /// TaskbarVisibilityChanged.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Sends a visibility change request event
        /// </summary>
        void RequestTaskbarVisibilityChange(bool isVisible);

        /// <summary>
        /// Subscriber is supposed to listen to this event for taskbar visibility change requests.
        /// </summary>
        event EventHandler<TaskbarVisibilityEventArgs> TaskbarVisibilityChangeRequested;

        /// <summary>
        /// Subscriber is supposed to listen to this event for taskbar visibility changes.
        /// </summary>
        event EventHandler<TaskbarVisibilityEventArgs> TaskbarVisibilityChanged;
    }
}
