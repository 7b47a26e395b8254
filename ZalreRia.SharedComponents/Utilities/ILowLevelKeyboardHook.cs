using System;
using System.Windows.Input;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// The system-wide keyboard hook. Handlers registered for a key and message are called for
    /// it; one registered with shouldCallNextHook false swallows the key.
    /// </summary>
    public interface ILowLevelKeyboardHook
    {
        event EventHandler<LowLevelKeyboardEventArgs> KeyChanged;

        void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, bool shouldCallNextHook, EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void UnregisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void RegisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void UnregisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler);
        void PauseHook();
        void ResumeHook();
    }
}
