/*
 * Turns a SecureDesktopWatcher's separate started and stopped events into one SecureDesktopChanged
 * event, with IsActive set to true or false. The watcher's sender is passed through as the sender.
 * The watcher is created and subscribed in the constructor and lives until Dispose.
 */
using System;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.SecureDesktop
{
    public class TecSuiteSecureDesktopWrapper : DisposableBase, ISecureDesktopWrapper
    {
        private readonly ISecureDesktopWatcher _secureDesktopWatcher;

        public TecSuiteSecureDesktopWrapper()
        {
            _secureDesktopWatcher = new SecureDesktopWatcher();
            _secureDesktopWatcher.SecureDesktopStarted += OnSecureDesktopStarted;
            _secureDesktopWatcher.SecureDesktopStopped += OnSecureDesktopStopped;
        }

        #region ISecureDesktopWrapper

        public event EventHandler<SecureDesktopChangedEventArgs> SecureDesktopChanged;
        #endregion

        #region DisposableBase

        /// <summary>
        /// Unsubscribes before disposing the watcher, so no change events reach this object after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_secureDesktopWatcher != null)
                {
                    _secureDesktopWatcher.SecureDesktopStarted -= OnSecureDesktopStarted;
                    _secureDesktopWatcher.SecureDesktopStopped -= OnSecureDesktopStopped;
                    _secureDesktopWatcher.Dispose();
                }
            }
        }
        #endregion
        #region Private Methods

        private void OnSecureDesktopStarted(object sender, EventArgs eventArgs)
        {
            SecureDesktopChanged.Raise(sender, new SecureDesktopChangedEventArgs(true));
        }

        private void OnSecureDesktopStopped(object sender, EventArgs eventArgs)
        {
            SecureDesktopChanged.Raise(sender, new SecureDesktopChangedEventArgs(false));
        }
        #endregion
    }
}
