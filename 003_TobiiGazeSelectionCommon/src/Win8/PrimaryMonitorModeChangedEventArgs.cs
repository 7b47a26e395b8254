using System;

namespace Tobii.GazeSelection.Common.Win8
{
    /// <summary>
    /// Event arguments carrying the new primary monitor mode.
    /// </summary>  
    public class PrimaryMonitorModeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PrimaryMonitorModeChangedEventArgs class. Sets the primary monitor mode
        /// </summary>
        /// <param name="mode">Primary monitor mode.</param>
        public PrimaryMonitorModeChangedEventArgs(PrimaryMonitorMode mode)
        {
            // The mode is fixed at construction; the private setter keeps handlers from changing
            // it.
            NewMode = mode;
        }

        /// <summary>
        /// The new primary monitor mode.
        /// </summary>
        public PrimaryMonitorMode NewMode { get; private set; }
    }
}
