/*
 * Turns low-level mouse and keyboard hook notifications into events, and a bool passed to
 * EnableHookNotifications switches those notifications. Besides the fixed events, callers register
 * handlers for a key and key message, handlers for any keyboard activity, and click-consume
 * curators that decide per mouse event whether a click is swallowed. Each Register call has an
 * Unregister counterpart that takes the same handler, so callers must keep their handlers to
 * remove them.
 */
using System;
using System.Windows.Input;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.Utilities.Keyboard;
using ZalreRia.SharedComponents.Utilities.Mouse;

namespace Tobii.GazeSelection.Common.LowLevelHooks
{
    public interface ILowLevelHooksWrapper
    {
        event EventHandler<LowLevelMouseEventArgs> MouseMoved;
        event EventHandler<LowLevelMouseEventArgs> MouseDown;
        event EventHandler<LowLevelMouseEventArgs> MouseUp;
        event EventHandler<MouseMovementEventArgs> MouseOverrideActiveChanged;
        event EventHandler<KeyboardTypingEventArgs> KeyboardOverrideActiveChanged;
        event EventHandler<LowLevelKeyboardEventArgs> KeyboardKeyPressed;

        void EnableHookNotifications(bool enable);
        /// <summary>
        /// Only this overload lets a registration say whether the next hook in the chain is called.
        /// </summary>
        void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, bool shouldCallNextHook, EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void UnregisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void RegisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void UnregisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void RegisterClickConsumeCurator(IMouseHookClickConsumeCurator clickConsumer);
        void UnregisterClickConsumeCurator(IMouseHookClickConsumeCurator clickConsumer);
        /// <summary>
        /// Removes by request source object, not by curator instance like
        /// UnregisterClickConsumeCurator.
        /// </summary>
        void UnregisterClickConsumer(object requestSource);
    }
}
