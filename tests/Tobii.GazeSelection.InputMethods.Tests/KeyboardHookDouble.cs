namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>The system keyboard hook, with keys pressed by the test instead of the user.</summary>
    public class KeyboardHookDouble : ILowLevelKeyboardHook
    {
        private readonly List<Tuple<Key, KeyMessage, EventHandler<LowLevelKeyboardEventArgs>>> _handlers = new List<Tuple<Key, KeyMessage, EventHandler<LowLevelKeyboardEventArgs>>>();

        public event EventHandler<LowLevelKeyboardEventArgs> KeyChanged;

        public int Registrations => _handlers.Count;

        public void Press(Key key, KeyMessage message, bool injected = false)
        {
            var args = new LowLevelKeyboardEventArgs(key, message, injected);
            foreach (var handler in _handlers.Where(h => h.Item1 == key && h.Item2 == message).ToList())
            {
                handler.Item3(this, args);
            }

            KeyChanged?.Invoke(this, args);
        }

        public void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, bool shouldCallNextHook, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _handlers.Add(Tuple.Create(key, keyMessage, eventHandler));
        }

        public void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            RegisterKeyEventHandler(key, keyMessage, true, eventHandler);
        }

        public void UnregisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _handlers.RemoveAll(h => h.Item1 == key && h.Item2 == keyMessage && h.Item3 == eventHandler);
        }

        public void RegisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
        }

        public void UnregisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler)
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
