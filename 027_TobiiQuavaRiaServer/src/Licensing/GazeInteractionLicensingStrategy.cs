using System;
using System.Windows.Threading;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Presentation;
using ZalreRia.SharedComponents.Licensing;

namespace Tobii.QuavaRia.Server.Licensing
{
    /// <summary>
    /// Decides when gaze interaction needs a licence: the licence is checked for the connected eye
    /// tracker at start and each time the connection changes, and LicenseRequested tells the server
    /// whether to block gaze and ask the user for a licence.
    /// </summary>
    public sealed class GazeInteractionLicensingStrategy : IDisposable
    {
        private readonly ILicensingManager _licensingManager;
        private readonly IEyeTrackerManager _eyeTrackerManager;
        private readonly Dispatcher _dispatcher;
        private bool _isWindowShown;
        private string _reason;

        public GazeInteractionLicensingStrategy(ILicensingManager licensingManager, IEyeTrackerManager eyeTrackerManager)
        {
            if (licensingManager == null)
            {
                throw new ArgumentNullException("licensingManager");
            }

            if (eyeTrackerManager == null)
            {
                throw new ArgumentNullException("eyeTrackerManager");
            }

            _licensingManager = licensingManager;
            _eyeTrackerManager = eyeTrackerManager;
            _dispatcher = Dispatcher.CurrentDispatcher;
            _eyeTrackerManager.ConnectionStateChanged += OnConnectionStateChanged;
        }

        /// <summary>
        /// Raised after each check: RequestLicense is true when no licence was granted.
        /// </summary>
        public event EventHandler<LicenseRequestedEventArgs> LicenseRequested;

        /// <summary>
        /// Checks the licence for the connected eye tracker and reports the outcome.
        /// </summary>
        public void CheckConditions()
        {
            string reason;
            bool licensed = _licensingManager.IsLicensed(_eyeTrackerManager.EyeTrackerSerialNumber, out reason);
            _reason = licensed ? null : reason;

            EventHandler<LicenseRequestedEventArgs> handler = LicenseRequested;
            if (handler != null)
            {
                handler(this, new LicenseRequestedEventArgs(!licensed, _reason));
            }
        }

        /// <summary>
        /// Shows the licensing window, with the activation key field when asked for.
        /// </summary>
        public void ShowLicensingWindow(bool showActivationKey)
        {
            _isWindowShown = true;
            string reason = _reason;
            Invoke(() => LicensingWindow.ShowWindow(reason, showActivationKey, Activate));
        }

        /// <summary>
        /// Brings an open licensing window to the front.
        /// </summary>
        public void BringWindowToTop()
        {
            if (_isWindowShown)
            {
                Invoke(() => LicensingWindow.BringWindowToTop());
            }
        }

        /// <summary>
        /// Closes the licensing window, so that it is made anew (e.g. in a new culture) when shown again.
        /// </summary>
        public void ClearLicensingWindow()
        {
            if (_isWindowShown)
            {
                _isWindowShown = false;
                Invoke(() => LicensingWindow.CloseWindow());
            }
        }

        public void Dispose()
        {
            _eyeTrackerManager.ConnectionStateChanged -= OnConnectionStateChanged;
            ClearLicensingWindow();
        }

        /// <summary>
        /// Activates with the key from the window; a granted activation is checked again, a refusal
        /// is returned for the window to show.
        /// </summary>
        private string Activate(string activationKey)
        {
            string reason;
            if (!_licensingManager.Activate(activationKey, out reason))
            {
                return reason;
            }

            CheckConditions();
            return _reason;
        }

        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
            CheckConditions();
        }

        private void Invoke(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(action);
            }
        }
    }
}
