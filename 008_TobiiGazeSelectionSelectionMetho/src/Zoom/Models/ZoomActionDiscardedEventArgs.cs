using System;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    /// <summary>
    /// Represents discarded event arguments.
    /// </summary>
    public class ZoomActionDiscardedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomActionDiscardedEventArgs"/> class.
        /// </summary>
        public ZoomActionDiscardedEventArgs()
        {
        }
    }
}
