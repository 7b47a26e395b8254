using System;
using System.Diagnostics;
using System.Threading;
using Tobii.QuavaRia.PlatformServices.Interop;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// An input device read through a low-level Windows hook, set on a dispatcher thread of its own
    /// while the device is enabled.
    /// </summary>
    public abstract class LowLevelHookDevice : InputDevice
    {
        /// <summary>
        /// How long enabling and disposing wait for the hook thread.
        /// </summary>
        private const int Timeout = 100; // ms

        private readonly int _hookType;

        /// <summary>
        /// Holds the callback from being garbage collected while the hook is set.
        /// </summary>
        private readonly User32.LowLevelHookProc _hookProc;

        private DispatcherContext _hookContext;

        private IntPtr _hookId = IntPtr.Zero;

        protected LowLevelHookDevice(InputDeviceInfo deviceInfo, int hookType)
            : base(deviceInfo)
        {
            this._hookType = hookType;
            this._hookProc = this.HookCallback;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device is enabled; enabling sets the hook.
        /// </summary>
        public override bool Enabled
        {
            set
            {
                if (value && this._hookId == IntPtr.Zero)
                {
                    this._hookContext = new DispatcherContext(this.GetType().Name + "HookThread");
                    Exception failure = null;
                    var done = this._hookContext.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            IntPtr hInstance = Process.GetCurrentProcess().MainModule.BaseAddress;
                            this._hookId = User32.SetWindowsHookEx(this._hookType, this._hookProc, hInstance, 0);
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                        }
                    }));

                    if (done.Wait(TimeSpan.FromMilliseconds(Timeout)) != System.Windows.Threading.DispatcherOperationStatus.Completed
                        || failure != null || this._hookId == IntPtr.Zero)
                    {
                        this._hookContext.Dispose();
                        this._hookContext = null;
                        throw new PlatformServicesException("Failed to enable " + this.GetType().Name + " hook.", failure);
                    }
                }

                base.Enabled = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.IsDisposed && this._hookContext != null)
            {
                var hookId = this._hookId;
                this._hookContext.Dispatcher.Invoke(new Action(() => User32.UnhookWindowsHookEx(hookId)));
                this._hookId = IntPtr.Zero;
                this._hookContext.Dispose();
                this._hookContext = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles one hook event; returns true to keep the input from other applications.
        /// </summary>
        protected abstract bool OnHookEvent(int message, IntPtr lParam);

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && !this.IsDisposed && this.Enabled)
            {
                try
                {
                    if (this.OnHookEvent(wParam.ToInt32(), lParam))
                    {
                        return new IntPtr(1);
                    }
                }
                catch (Exception ex)
                {
                    throw new PlatformServicesException("Failure in " + this.GetType().Name + " hook callback", ex);
                }
            }

            return User32.CallNextHookEx(this._hookId, nCode, wParam, lParam);
        }
    }
}
