using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// WH_MOUSE_LL hook installed on the dispatcher's thread, whose message loop drives it.
    /// While paused, no events are raised and no click is consumed.
    /// </summary>
    public class LowLevelMouseHook : DisposableBase, ILowLevelMouseHook
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;
        private const uint LLMHF_INJECTED = 0x01;

        private readonly Dispatcher _dispatcher;
        private readonly HookNativeMethods.LowLevelHookProc _hookProc;
        private readonly Dictionary<object, Func<LowLevelMouseEventArgs, bool>> _clickConsumers = new Dictionary<object, Func<LowLevelMouseEventArgs, bool>>();
        private IntPtr _hookHandle;
        private volatile bool _isPaused;

        public LowLevelMouseHook(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _hookProc = HookProc;
            _dispatcher.Invoke(new Action(() => _hookHandle = HookNativeMethods.Install(HookNativeMethods.WH_MOUSE_LL, _hookProc)));
        }

        public event EventHandler<LowLevelMouseEventArgs> MouseMoved;
        public event EventHandler<LowLevelMouseEventArgs> MouseDown;
        public event EventHandler<LowLevelMouseEventArgs> MouseUp;

        public void RegisterClickConsumer(object requestSource, Func<LowLevelMouseEventArgs, bool> shouldClickBeConsumed)
        {
            lock (_clickConsumers)
            {
                _clickConsumers[requestSource] = shouldClickBeConsumed;
            }
        }

        public void UnregisterClickConsumer(object requestSource)
        {
            lock (_clickConsumers)
            {
                _clickConsumers.Remove(requestSource);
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
            if (nCode >= 0 && !_isPaused)
            {
                var data = (HookNativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(HookNativeMethods.MSLLHOOKSTRUCT));
                var args = new LowLevelMouseEventArgs(new Point(data.x, data.y), (data.flags & LLMHF_INJECTED) != 0);
                switch (wParam.ToInt32())
                {
                    case WM_MOUSEMOVE:
                        MouseMoved.Raise(this, args);
                        break;
                    case WM_LBUTTONDOWN:
                    case WM_RBUTTONDOWN:
                    case WM_MBUTTONDOWN:
                        MouseDown.Raise(this, args);
                        if (ShouldConsume(args))
                        {
                            return new IntPtr(1);
                        }

                        break;
                    case WM_LBUTTONUP:
                    case WM_RBUTTONUP:
                    case WM_MBUTTONUP:
                        MouseUp.Raise(this, args);
                        if (ShouldConsume(args))
                        {
                            return new IntPtr(1);
                        }

                        break;
                }
            }

            return HookNativeMethods.CallNextHookEx(_hookHandle, nCode, wParam, lParam);
        }

        private bool ShouldConsume(LowLevelMouseEventArgs args)
        {
            Func<LowLevelMouseEventArgs, bool>[] consumers;
            lock (_clickConsumers)
            {
                consumers = _clickConsumers.Values.ToArray();
            }

            // Every consumer is asked, so each sees the click even when an earlier one takes it.
            return consumers.Aggregate(false, (consumed, consumer) => consumer(args) | consumed);
        }
    }
}
