using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// Looks twice a second at which desktop receives input: any other than "Default" is a secure
    /// desktop (a desktop this process may not open counts as one too).
    /// </summary>
    public class SecureDesktopWatcher : DisposableBase, ISecureDesktopWatcher
    {
        private const string DefaultDesktopName = "Default";
        private const int UOI_NAME = 2;
        private const uint DESKTOP_READOBJECTS = 0x0001;
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

        private readonly Timer _timer;
        private bool _isSecureDesktopActive;

        public SecureDesktopWatcher()
        {
            _timer = new Timer(OnTimerTick, null, PollInterval, PollInterval);
        }

        public event EventHandler SecureDesktopStarted;

        public event EventHandler SecureDesktopStopped;

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _timer.Dispose();
            }
        }

        private static bool IsSecureDesktopActive()
        {
            var desktop = OpenInputDesktop(0, false, DESKTOP_READOBJECTS);
            if (desktop == IntPtr.Zero)
            {
                return true;
            }

            try
            {
                var name = new StringBuilder(256);
                int needed;
                return GetUserObjectInformation(desktop, UOI_NAME, name, name.Capacity * 2, out needed)
                       && !string.Equals(name.ToString(), DefaultDesktopName, StringComparison.OrdinalIgnoreCase);
            }
            finally
            {
                CloseDesktop(desktop);
            }
        }

        private void OnTimerTick(object state)
        {
            bool isActive;
            try
            {
                isActive = IsSecureDesktopActive();
            }
            catch (DllNotFoundException)
            {
                _timer.Dispose();
                return;
            }

            if (isActive == _isSecureDesktopActive)
            {
                return;
            }

            _isSecureDesktopActive = isActive;
            if (isActive)
            {
                SecureDesktopStarted.Raise(this);
            }
            else
            {
                SecureDesktopStopped.Raise(this);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr OpenInputDesktop(uint dwFlags, bool fInherit, uint dwDesiredAccess);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool CloseDesktop(IntPtr hDesktop);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetUserObjectInformation(IntPtr hObj, int nIndex, StringBuilder pvInfo, int nLength, out int lpnLengthNeeded);
    }
}
