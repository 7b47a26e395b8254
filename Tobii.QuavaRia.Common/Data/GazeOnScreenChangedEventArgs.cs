using System;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Tells whether the gaze is now on the screen.
    /// </summary>
    public class GazeOnScreenChangedEventArgs : EventArgs
    {
        public GazeOnScreenChangedEventArgs(bool hasGazeOnScreen)
        {
            HasGazeOnScreen = hasGazeOnScreen;
        }

        public bool HasGazeOnScreen { get; private set; }
    }
}
