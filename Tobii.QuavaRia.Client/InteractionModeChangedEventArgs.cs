using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's interaction mode changed.
    /// </summary>
    public class InteractionModeChangedEventArgs : EventArgs
    {
        public InteractionModeChangedEventArgs(InteractionMode interactionMode)
        {
            InteractionMode = interactionMode;
        }

        public InteractionMode InteractionMode { get; private set; }
    }
}
