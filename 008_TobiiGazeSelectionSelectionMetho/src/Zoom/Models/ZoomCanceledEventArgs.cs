using System;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    /// <summary>
    /// Represents zoom canceled event arguments.
    /// </summary>
    public class ZoomCanceledEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomCanceledEventArgs"/> class.
        /// </summary>
        public ZoomCanceledEventArgs()
        {
        }
    }
}
