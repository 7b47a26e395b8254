/*
 * Lets a click-consume curator register itself with a mouse hook. The curator object serves as the
 * registration key and its ShouldClickBeConsumed method as the decision callback. Unregistering
 * removes the registration by that same key.
 */
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.LowLevelHooks
{
    public static class LowLevelMouseHookExtensions
    {
        public static void RegisterClickConsumeCurator(this ILowLevelMouseHook hook, IMouseHookClickConsumeCurator clickConsumer)
        {
            hook.RegisterClickConsumer(clickConsumer, clickConsumer.ShouldClickBeConsumed);
        }

        public static void UnregisterClickConsumeCurator(this ILowLevelMouseHook hook, IMouseHookClickConsumeCurator clickConsumer)
        {
            hook.UnregisterClickConsumer(clickConsumer);
        }
    }
}
