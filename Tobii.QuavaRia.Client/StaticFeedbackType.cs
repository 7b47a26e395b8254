namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Feedback shown on a focused region when not dwelling.
    /// </summary>
    public enum StaticFeedbackType
    {
        Dot,
        Highlight,
        None
    }
}
