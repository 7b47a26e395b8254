/*
 * An empty marker type; the single-parameter TriggerConverter sends a new instance as data in
 * place of the original trigger's data.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public class Nil
    {
    }
}
