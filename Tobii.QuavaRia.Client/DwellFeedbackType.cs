namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Feedback shown while dwelling on a region.
    /// </summary>
    public enum DwellFeedbackType
    {
        Shrinking,
        Growing,
        None
    }
}
