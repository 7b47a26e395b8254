/*
 * Internal contract for building an ITrigger from a composition facade, with optional keyboard
 * triggering.
 */
namespace Tobii.GazeSelection.Core
{
    using StateMachine;

    internal interface ITriggerFactory
    {
        ITrigger CreateTrigger(ICompositionFacade container, bool enableKeyboardTrigger);
    }
}
