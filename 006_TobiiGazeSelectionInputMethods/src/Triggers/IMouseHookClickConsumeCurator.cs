/*
 * Decides, for each low-level mouse event, whether its click should be consumed.
 */
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public interface IMouseHookClickConsumeCurator
    {
        bool ShouldClickBeConsumed(LowLevelMouseEventArgs eventArgs);
    }
}
