/*
 * Contract for something that is fired by hand with an untyped value through Trigger.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public interface IManualTrigger
    {
        void Trigger(object value);
    }
}
