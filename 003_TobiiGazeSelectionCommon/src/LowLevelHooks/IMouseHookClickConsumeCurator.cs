/*
 * Decides, for each low-level mouse event, whether its click is consumed.
 */
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.LowLevelHooks
{
    public interface IMouseHookClickConsumeCurator
    {
        bool ShouldClickBeConsumed(LowLevelMouseEventArgs eventArgs);
    }
}
