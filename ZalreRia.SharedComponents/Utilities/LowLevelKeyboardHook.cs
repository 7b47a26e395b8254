using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// WH_KEYBOARD_LL hook installed on the dispatcher's thread, whose message loop drives it.
    /// While paused, no handler is called and no key is swallowed.
    /// </summary>
    public class LowLevelKeyboardHook : DisposableBase, ILowLevelKeyboardHook
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const uint LLKHF_INJECTED = 0x10;

        private readonly Dispatcher _dispatcher;
        private readonly HookNativeMethods.LowLevelHookProc _hookProc;
        private readonly List<Registration> _registrations = new List<Registration>();
        private readonly List<EventHandler<LowLevelKeyboardEventArgs>> _activityHandlers = new List<EventHandler<LowLevelKeyboardEventArgs>>();
        private IntPtr _hookHandle;
        private volatile bool _isPaused;

        public LowLevelKeyboardHook(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _hookProc = HookProc;
            _dispatcher.Invoke(new Action(() => _hookHandle = HookNativeMethods.Install(HookNativeMethods.WH_KEYBOARD_LL, _hookProc)));
        }

        public event EventHandler<LowLevelKeyboardEventArgs> KeyChanged;

        public void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, bool shouldCallNextHook, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            lock (_registrations)
            {
                _registrations.Add(new Registration(key, keyMessage, shouldCallNextHook, eventHandler));
            }
        }

        /// <summary>
        /// The key is passed on to the next hook.
        /// </summary>
        public void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            RegisterKeyEventHandler(key, keyMessage, true, eventHandler);
        }

        public void UnregisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => r.Key == key && r.KeyMessage == keyMessage && r.Handler == eventHandler);
            }
        }

        public void RegisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            lock (_activityHandlers)
            {
                _activityHandlers.Add(eventHandler);
            }
        }

        public void UnregisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            lock (_activityHandlers)
            {
                _activityHandlers.Remove(eventHandler);
            }
        }

        public void PauseHook()
        {
            _isPaused = true;
        }

        public void ResumeHook()
        {
            _isPaused = false;
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (_hookHandle != IntPtr.Zero)
            {
                HookNativeMethods.UnhookWindowsHookEx(_hookHandle);
                _hookHandle = IntPtr.Zero;
            }
        }

        private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            var message = wParam.ToInt32();
            if (nCode >= 0 && !_isPaused && (message == WM_KEYDOWN || message == WM_SYSKEYDOWN || message == WM_KEYUP || message == WM_SYSKEYUP))
            {
                var data = (HookNativeMethods.KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(HookNativeMethods.KBDLLHOOKSTRUCT));
                var keyMessage = message == WM_KEYDOWN || message == WM_SYSKEYDOWN ? KeyMessage.KeyDown : KeyMessage.KeyUp;
                var args = new LowLevelKeyboardEventArgs(KeyInterop.KeyFromVirtualKey((int)data.vkCode), keyMessage, (data.flags & LLKHF_INJECTED) != 0);

                KeyChanged.Raise(this, args);

                EventHandler<LowLevelKeyboardEventArgs>[] activityHandlers;
                lock (_activityHandlers)
                {
                    activityHandlers = _activityHandlers.ToArray();
                }

                foreach (var handler in activityHandlers)
                {
                    handler(this, args);
                }

                Registration[] matches;
                lock (_registrations)
                {
                    matches = _registrations.Where(r => r.Key == args.Key && r.KeyMessage == keyMessage).ToArray();
                }

                foreach (var registration in matches)
                {
                    registration.Handler(this, args);
                }

                if (matches.Any(r => !r.ShouldCallNextHook))
                {
                    return new IntPtr(1);
                }
            }

            return HookNativeMethods.CallNextHookEx(_hookHandle, nCode, wParam, lParam);
        }

        private sealed class Registration
        {
            public Registration(Key key, KeyMessage keyMessage, bool shouldCallNextHook, EventHandler<LowLevelKeyboardEventArgs> handler)
            {
                Key = key;
                KeyMessage = keyMessage;
                ShouldCallNextHook = shouldCallNextHook;
                Handler = handler;
            }

            public Key Key { get; private set; }

            public KeyMessage KeyMessage { get; private set; }

            public bool ShouldCallNextHook { get; private set; }

            public EventHandler<LowLevelKeyboardEventArgs> Handler { get; private set; }
        }
    }
}
