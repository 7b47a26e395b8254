namespace Tobii.QuavaRia.Common.Filters
{
    /// <summary>
    /// A step of the eye-tracking filter chain; each filter also consumes gaze data
    /// (IGazeDataFilter) or coordinates (ICoordinateFilter) and is chained by what it consumes.
    /// </summary>
    public interface IInteractionFilter
    {
    }
}
