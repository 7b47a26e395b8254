/*
 * Maps a TriggerType value to its ITrigger instance.
 */
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.Triggers;

namespace Tobii.GazeSelection.Common
{
    public interface ITriggerLocator
    {
        ITrigger Locate(TriggerType triggerType);
    }
}
