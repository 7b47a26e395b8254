namespace ZalreRia.SharedComponents.Feedback
{
    /// <summary>
    /// A view that shows activation feedback (dwell progress, focus) to the user.
    /// </summary>
    public interface IFeedbackView
    {
    }
}
