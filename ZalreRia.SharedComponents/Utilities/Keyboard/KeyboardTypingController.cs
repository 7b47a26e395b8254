using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities.Keyboard
{
    /// <summary>
    /// Tells when the user types on the physical keyboard: typing starts with a key press that no
    /// program injected and that is not one of the ignored keys (switches, modifiers), and stops
    /// when no such key has been pressed for two seconds.
    /// </summary>
    public class KeyboardTypingController : DisposableBase
    {
        private static readonly TimeSpan QuietTime = TimeSpan.FromSeconds(2);

        private readonly LowLevelKeyboardHook _keyboardHook;
        private readonly HashSet<Key> _ignoredKeys;
        private readonly Timer _quietTimer;
        private int _isTyping;

        public KeyboardTypingController(Dispatcher dispatcher, params Key[] ignoredKeys)
        {
            _ignoredKeys = new HashSet<Key>(ignoredKeys);
            _quietTimer = new Timer(OnQuiet);
            _keyboardHook = new LowLevelKeyboardHook(dispatcher);
            _keyboardHook.RegisterKeyboardActivityEventHandler(OnKeyboardActivity);
        }

        public event EventHandler<KeyboardTypingEventArgs> KeyboardTypingChanged;

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _keyboardHook.UnregisterKeyboardActivityEventHandler(OnKeyboardActivity);
                _keyboardHook.Dispose();
                _quietTimer.Dispose();
            }
        }

        private void OnKeyboardActivity(object sender, LowLevelKeyboardEventArgs e)
        {
            if (e.Injected || e.KeyMessage != KeyMessage.KeyDown || _ignoredKeys.Contains(e.Key))
            {
                return;
            }

            _quietTimer.Change(QuietTime, Timeout.InfiniteTimeSpan);
            if (Interlocked.Exchange(ref _isTyping, 1) == 0)
            {
                KeyboardTypingChanged.Raise(this, new KeyboardTypingEventArgs(true));
            }
        }

        private void OnQuiet(object state)
        {
            if (Interlocked.Exchange(ref _isTyping, 0) == 1)
            {
                KeyboardTypingChanged.Raise(this, new KeyboardTypingEventArgs(false));
            }
        }
    }
}
