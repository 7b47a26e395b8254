/*
 * The untyped event args used by ITrigger, fixing the payload type of TriggeredEventArgs<T> to
 * object.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public class TriggeredEventArgs : TriggeredEventArgs<object>
    {
        public TriggeredEventArgs(object data) 
            : base(data)
        {
        }
    }
}
