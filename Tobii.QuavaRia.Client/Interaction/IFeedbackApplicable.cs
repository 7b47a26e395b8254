namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// Something the server's gaze feedback can be applied to; focus moves from one to another.
    /// </summary>
    public interface IFeedbackApplicable
    {
    }
}
