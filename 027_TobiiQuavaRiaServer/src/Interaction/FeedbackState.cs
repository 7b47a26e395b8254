/*
 * The two kinds of region feedback: focus or activation.
 */
namespace Tobii.QuavaRia.Server.Interaction
{
    public enum FeedbackState
    {
        Focus, Activation
    }
}
