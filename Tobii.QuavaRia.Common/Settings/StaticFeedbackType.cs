namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// How the gazed-at object is marked while nothing is being activated.
    /// </summary>
    public enum StaticFeedbackType
    {
        Dot,
        Highlight,
        None
    }
}
