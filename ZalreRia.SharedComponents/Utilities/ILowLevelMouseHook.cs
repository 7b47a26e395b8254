using System;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// The system-wide mouse hook. A registered click consumer is asked on every button press and
    /// release; when one answers true the click is swallowed.
    /// </summary>
    public interface ILowLevelMouseHook
    {
        event EventHandler<LowLevelMouseEventArgs> MouseMoved;
        event EventHandler<LowLevelMouseEventArgs> MouseDown;
        event EventHandler<LowLevelMouseEventArgs> MouseUp;

        void RegisterClickConsumer(object requestSource, Func<LowLevelMouseEventArgs, bool> shouldClickBeConsumed);
        void UnregisterClickConsumer(object requestSource);
        void PauseHook();
        void ResumeHook();
    }
}
