using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    /// <summary>
    /// Represents ZoomActionConfirmed event arguments.
    /// </summary>
    public class ZoomActionConfirmedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomActionConfirmedEventArgs"/> class.
        /// </summary>
        /// <param name="selectionPoint">The coordinate that had been fed to ZoomSelectionMethod.</param>
        public ZoomActionConfirmedEventArgs(DiuPoint selectionPoint)
        {
            // Holds whatever selection point the context last computed; if no zoom has ended yet
            // it is the default point.
            SelectionPoint = selectionPoint;
        }

        /// <summary>
        /// Gets the <see cref="DiuPoint"/> where the zoom ended.
        /// </summary>
        public DiuPoint SelectionPoint { get; private set; }
    }
}
