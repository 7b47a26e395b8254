/*
 * Immutable pair of a scaling factor and the center it scales about, passed between the
 * transformation and its strategies.
 */
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class ScalingParameters
    {
        public ScalingParameters(double scalingFactor, DiuPoint scalingCenter)
        {
            ScalingFactor = scalingFactor;
            ScalingCenter = scalingCenter;
        }

        public double ScalingFactor { get; private set; }

        public DiuPoint ScalingCenter { get; private set; }
    }
}
