namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using System.Windows;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>The system mouse hook, with the mouse moved by the test instead of the user.</summary>
    public class MouseHookDouble : ILowLevelMouseHook
    {
        public event EventHandler<LowLevelMouseEventArgs> MouseMoved;

        public event EventHandler<LowLevelMouseEventArgs> MouseDown;

        public event EventHandler<LowLevelMouseEventArgs> MouseUp;

        public void Move(Point point)
        {
            MouseMoved?.Invoke(this, new LowLevelMouseEventArgs(point, false));
        }

        public void RegisterClickConsumer(object requestSource, Func<LowLevelMouseEventArgs, bool> shouldClickBeConsumed)
        {
        }

        public void UnregisterClickConsumer(object requestSource)
        {
        }

        public void PauseHook()
        {
        }

        public void ResumeHook()
        {
        }
    }
}
