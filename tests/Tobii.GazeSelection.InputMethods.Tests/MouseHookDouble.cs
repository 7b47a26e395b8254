namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>The system mouse hook, with the mouse moved by the test instead of the user.</summary>
    public class MouseHookDouble : ILowLevelMouseHook
    {
        private readonly Dictionary<object, Func<LowLevelMouseEventArgs, bool>> _clickConsumers = new Dictionary<object, Func<LowLevelMouseEventArgs, bool>>();

        public event EventHandler<LowLevelMouseEventArgs> MouseMoved;

        public event EventHandler<LowLevelMouseEventArgs> MouseDown;

        public event EventHandler<LowLevelMouseEventArgs> MouseUp;

        public void Move(Point point)
        {
            MouseMoved?.Invoke(this, new LowLevelMouseEventArgs(point, false));
        }

        /// <summary>Releases the button at the point; true when a click consumer swallows it.</summary>
        public bool Click(Point point)
        {
            var args = new LowLevelMouseEventArgs(point, false);
            var consumed = _clickConsumers.Values.Any(shouldClickBeConsumed => shouldClickBeConsumed(args));
            MouseUp?.Invoke(this, args);
            return consumed;
        }

        public void RegisterClickConsumer(object requestSource, Func<LowLevelMouseEventArgs, bool> shouldClickBeConsumed)
        {
            _clickConsumers[requestSource] = shouldClickBeConsumed;
        }

        public void UnregisterClickConsumer(object requestSource)
        {
            _clickConsumers.Remove(requestSource);
        }

        public void PauseHook()
        {
        }

        public void ResumeHook()
        {
        }
    }
}
