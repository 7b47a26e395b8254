/*
 * Holds a settable WPF Window that parents region interaction feedback.
 */
using System.Windows;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface IRegionInteractionUiAccessPoint
    {
        Window RegionInteractionFeedbackWindowParent { get; set; }
    }
}
