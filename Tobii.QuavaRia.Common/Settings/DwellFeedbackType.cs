namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// How dwell progress is shown on a gazed-at object.
    /// </summary>
    public enum DwellFeedbackType
    {
        Shrinking,
        Growing,
        None
    }
}
