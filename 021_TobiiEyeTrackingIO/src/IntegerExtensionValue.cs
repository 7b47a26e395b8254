namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Integer extension identifiers.
    /// </summary>
    public enum IntegerExtensionValue
    {
        /// <summary>
        /// Extension value identifiers passed to IGazeDataItem.TryGetExtensionValue.
        /// </summary>
        TrigSignal
    }
}
