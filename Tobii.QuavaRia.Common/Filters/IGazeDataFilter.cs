namespace Tobii.QuavaRia.Common.Filters
{
    /// <summary>
    /// A filter that consumes gaze data from the provider it is connected to.
    /// </summary>
    public interface IGazeDataFilter
    {
        IGazeDataProvider GazeDataProvider { set; }
    }
}
