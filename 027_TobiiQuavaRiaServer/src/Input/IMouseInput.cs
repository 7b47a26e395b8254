namespace Tobii.QuavaRia.Server.Input
{
    using System;

    using Tobii.QuavaRia.PlatformServices.Input;

    public interface IMouseInput : IInputMethod
    {
        /// <summary>
        /// The time when the last mouse activity, move or click occured, or when the server was started.
        /// </summary>
        DateTime LastActivityTime { get; }

        /// <summary>
        /// The time when the last significant mouse activity, click occured, or when the server was started.
        /// </summary>
        DateTime LastSignificantActivityTime { get; }

        /// <summary>
        /// Move handlers are added and removed through methods rather than an event.
        /// </summary>
        void AddMoveHandler(EventHandler<InputDeviceEventArgs> handler);
        
        void RemoveMoveHandler(EventHandler<InputDeviceEventArgs> handler);
    }
}
