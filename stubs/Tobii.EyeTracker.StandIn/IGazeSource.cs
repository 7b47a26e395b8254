// Stands in for the eye tracker's cameras: what the eyes of its user look at.
namespace Tobii.EyeTracker.StandIn
{
    public interface IGazeSource
    {
        /// <summary>
        /// The next sample, or null while the eyes are not found.
        /// </summary>
        GazeSample Next();
    }
}
