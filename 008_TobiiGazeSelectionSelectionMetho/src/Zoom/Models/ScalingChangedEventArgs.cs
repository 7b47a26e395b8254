using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    /// <summary>
    /// Represents ScalingChanged event arguments.
    /// </summary>
    public class ScalingChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScalingChangedEventArgs"/> class.
        /// </summary>
        /// <param name="scalingFactor">The new scaling factor.</param>
        /// <param name="scalingCenter">The defined scaling center.</param>
        public ScalingChangedEventArgs(double scalingFactor, DiuPoint scalingCenter)
        {
            // Stored as given, with no range check; a factor of zero or below reaches handlers
            // unchanged.
            ScalingFactor = scalingFactor;
            ScalingCenter = scalingCenter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScalingChangedEventArgs"/> class.
        /// </summary>
        /// <param name="scalingParameters">Scaling parameters</param>
        public ScalingChangedEventArgs(ScalingParameters scalingParameters) : 
            this(scalingParameters.ScalingFactor, scalingParameters.ScalingCenter)
        {
        }
        
        /// <summary>
        /// Gets the new scaling factor.
        /// </summary>
        public double ScalingFactor { get; private set; }
        
        /// <summary>
        /// Gets the scaling center.
        /// </summary>
        public DiuPoint ScalingCenter { get; private set; }
    }
}
