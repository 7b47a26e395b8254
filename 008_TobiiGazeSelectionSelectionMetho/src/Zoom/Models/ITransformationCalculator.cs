/*
 * Contract for computing a zoom from a start point. It is prepared, started and stopped, and
 * queried for the current selection point and scaling.
 */
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface ITransformationCalculator
    {
        double ScalingVelocity { get; set; }
        
        void PrepareTransformation(DiuPoint startPoint);
        void StartTransformation();
        void StopTransformation();
        DiuPoint CalculateSelectionPoint();
        ScalingParameters CalculateScaling();
    }
}
