/*
 * Lets callers block and then unblock interaction, as a pair of calls.
 */
namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface IInteractionController
    {
        void BlockInteraction();
        void UnblockInteraction();
    }
}
