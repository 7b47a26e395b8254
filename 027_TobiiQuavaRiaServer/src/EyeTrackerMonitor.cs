/*
 * Watches for a previously seen eye tracker going missing and raises events when it does. A
 * threading timer calls OnEachTenSeconds every ten seconds while monitoring is enabled. If a
 * tracker is connected, the tick records its serial number in the current user's registry. If none
 * is connected but a serial was recorded earlier, the tick asks WMI whether the driver device
 * reports an error; otherwise it pings the DHCP server address of a Tobii network adapter and
 * raises EyeTrackerConnectionFailed on the seventh failed ping in a row. The enabled flag is
 * mirrored in a registry value, and outside edits to that key flow back into Enabled.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using ZalreRia.SharedComponents.Utilities;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.PlatformServices.Power;

namespace Tobii.QuavaRia.Server
{
    /// <summary>
    /// Suspend and resume notifications pause checking and clear the failure count; Dispose stops
    /// the timer and the registry listener.
    /// </summary>
    public class EyeTrackerMonitor : ISystemSuspendStateAware, IDisposable
    {
        /// <summary>
        /// Adapter descriptions are matched by prefix, ignoring case, against either identifier.
        /// </summary>
        const string TobiiNetworkInterfaceIdentifierRev1 = "Tobii IS Platform";
        const string TobiiNetworkInterfaceIdentifierRev2 = "Tobii IS driver";

        /// <summary>
        /// Opened under HKEY_CURRENT_USER by the listener created in the constructor.
        /// </summary>
        const string RegistryKeyPath = @"SOFTWARE\Tobii\Eye Control Suite";
        /// <summary>
        /// Monitoring counts as disabled whenever this value exists, whatever its data; disabling
        /// writes an empty string and enabling deletes it.
        /// </summary>
        const string DisabledRegistryValueName = "EyeTrackerMonitorDisabled";
        /// <summary>
        /// Holds the serial number of the last connected tracker; while it is missing or empty,
        /// ticks do nothing beyond the connection check.
        /// </summary>
        const string LastKnownTrackerValueName = "EyeTrackerMonitorKnownTracker";

        readonly IErrorReportingService _errorReportingService;
        readonly EyeTracking.IEyeTrackerManager _eyeTrackerManager;
        readonly PlatformInfo _platformInfo;
        readonly Timer _timer;
        readonly RegistryListenerHelper _registryListener;
        /// <summary>
        /// Cached ping target, empty until a Tobii adapter with a usable DHCP server is found, and
        /// looked up again after each failed ping.
        /// </summary>
        string _address = string.Empty;
        /// <summary>
        /// Number of failed pings in a row; cleared by a successful ping, by the event firing, by
        /// re-enabling and by resume.
        /// </summary>
        int _straightFailedPingAttempts;
        bool _isSuspending;
        bool _enabled;

        public EyeTrackerMonitor(IErrorReportingService errorReportingService, EyeTracking.IEyeTrackerManager eyeTrackerManager, PlatformInfo platformInfo)
        {
            _errorReportingService = errorReportingService;
            _eyeTrackerManager = eyeTrackerManager;
            _platformInfo = platformInfo;
            _straightFailedPingAttempts = 0;
            // The listener is started before the enabled state is read, so edits to the key from
            // now on reach RegistryListenerOnValueChanged.
            _registryListener = new RegistryListenerHelper(RegistryHive.CurrentUser, RegistryKeyPath);
            _registryListener.ValueChanged += RegistryListenerOnValueChanged;
            _registryListener.StartListening();
            // Created stopped; RunTimer arms it and PauseTimer disarms it.
            _timer = new Timer(OnEachTenSeconds, null, Timeout.Infinite, Timeout.Infinite);
            // Sets the field directly from the registry, so nothing is written back during
            // construction.
            _enabled = IsMonitorEnabledInRegistry;

            if (Enabled)
            {
                RunTimer();
            }
        }

        public event EventHandler EyeTrackerConnectionFailed;
        public event EventHandler EyeTrackerDriverDisabled;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Returning on an unchanged value also ends the loop where writing the registry
                // raises ValueChanged, which assigns the same value back here.
                if (value == _enabled) return;

                _enabled = value;
                IsMonitorEnabledInRegistry = _enabled;

                if (_enabled)
                {
                    // Failures from before the pause are not counted toward the next event.
                    _straightFailedPingAttempts = 0;
                    RunTimer();
                }
                else
                {
                    PauseTimer();
                }
            }
        }

        static bool IsTobiiNetworkInterfacePresent
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(
                    adapter => adapter.Description.StartsWith(TobiiNetworkInterfaceIdentifierRev1, StringComparison.OrdinalIgnoreCase)
                        || adapter.Description.StartsWith(TobiiNetworkInterfaceIdentifierRev2, StringComparison.OrdinalIgnoreCase));
            }
        }

        bool ShouldAlwaysPingOnCurrentPlatform
        {
            // On Win32 without an IS4 tracker, pinging happens even when no Tobii adapter is
            // listed.
            get { return _platformInfo.PlatformType == PlatformType.Win32 && !UsingIs4; }
        }

        bool IsEyeTrackerDriverDisabled
        {
            get
            {
                try
                {
                    // The percent sign is a WQL LIKE wildcard, matching any device name that
                    // starts with this text.
                    var driverName = "Tobii IS driver (NDIS%";

                    if (UsingIs4)
                    {
                        driverName = "EyeChip";
                    }

                    using (var objSearcher = new ManagementObjectSearcher("Select Status from Win32_PnPEntity where Name like '" + driverName + "'"))
                    using (var objCollection = objSearcher.Get())
                    {
                        // With zero or several matching devices, or on any exception, the driver
                        // is treated as not disabled.
                        if (objCollection.Count == 1)
                        {
                            foreach (var o in objCollection)
                            {
                                return o.GetPropertyValue("Status").ToString().Equals("Error");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _errorReportingService.LogWarn("Error in eye tracker monitor", e);
                }

                return false;
            }
        }

        bool IsMonitorEnabledInRegistry
        {
            // A missing value means enabled; non-null data of any kind means disabled.
            get { return _registryListener.ReadKey(DisabledRegistryValueName) == null; }
            set
            {
                // Skips the registry write when the stored state already matches.
                if (value == IsMonitorEnabledInRegistry) return;
                if (value)
                {
                    _registryListener.DeleteKey(DisabledRegistryValueName);
                }
                else
                {
                    _registryListener.WriteKey(DisabledRegistryValueName, string.Empty);
                }
            }
        }

        string LastKnownEyeTrackerInRegistry
        {
            // A value of any non-string type reads as null.
            get { return _registryListener.ReadKey(LastKnownTrackerValueName) as string; }
            set
            {
                if (LastKnownEyeTrackerInRegistry != value)
                {
                    _registryListener.WriteKey(LastKnownTrackerValueName, value);
                }
            }
        }

        bool UsingIs4
        {
            get
            {
                // The IS4 check uses the stored serial, so it stays false until a tracker has
                // connected at least once.
                return EyeTrackerInfoHelper.IsIntegratedSystem4(LastKnownEyeTrackerInRegistry);
            }
        }

        public void SystemSuspend() //ISystemSuspendStateAware
        {
            _isSuspending = true;
        }

        public void SystemResume(ResumeInfo info) //ISystemSuspendStateAware
        {
            _isSuspending = false;
            // Failed pings during sleep are not counted against the tracker after waking.
            _straightFailedPingAttempts = 0;
        }

        public void Dispose() //IDisposable
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _registryListener != null)
            {
                _timer.Dispose();
                _registryListener.Dispose();
            }
        }

        /// <summary>
        /// Returns the first non-zero DHCP server address of a Tobii adapter, scanning all adapters
        /// up to retries times with a 500 ms sleep after each pass that finds none; with retries 10
        /// this can block the timer thread for about five seconds before returning an empty string.
        /// </summary>
        static string GetEyeTrackerAddress(int retries)
        {
            var attempt = 0;

            while (attempt < retries)
            {
                attempt++;

                foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    var serverAddress = adapter.GetIPProperties().DhcpServerAddresses;

                    if (serverAddress.Count > 0)
                    {
                        var address = serverAddress[0].ToString();

                        // Skips the all-zero address, which would not reach the tracker.
                        if (address != "0.0.0.0")
                        {                
                            if (adapter.Description.StartsWith(TobiiNetworkInterfaceIdentifierRev1, StringComparison.OrdinalIgnoreCase)
                             || adapter.Description.StartsWith(TobiiNetworkInterfaceIdentifierRev2, StringComparison.OrdinalIgnoreCase))
                            {
                                return address;
                            }
                        } 
                    }                    
                }

                Thread.Sleep(500);
            }

            return string.Empty;
        }

        void OnEachTenSeconds(object state)
        {
            if (_isSuspending) return; // don't monitor eye tracker while suspending

            if (_eyeTrackerManager != null && _eyeTrackerManager.IsConnected)
            {
                // Runs on every connected tick; the setter writes to the registry only when the
                // serial changes.
                LastKnownEyeTrackerInRegistry = _eyeTrackerManager.EyeTrackerInfo.SerialNumber;
                return; // eye tracker is connected, all is fine
            }

            if (string.IsNullOrEmpty(LastKnownEyeTrackerInRegistry))
            {
                return; // started without an eye tracker, no monitoring when connection isn't up, end
            }

            // at this point the user most likely has no ET connected
            if (IsEyeTrackerDriverDisabled)
            {
                OnEyeTrackerDriverDisableded();
                return;
            }

            if (IsTobiiNetworkInterfacePresent || ShouldAlwaysPingOnCurrentPlatform)
            {
                // The ten-try lookup runs only when no address is cached.
                if (string.IsNullOrEmpty(_address)) _address = GetEyeTrackerAddress(10);

                var isConnectionOk = PingEyeTracker();

                ActOnPingResponse(isConnectionOk);
            }
        }

        bool PingEyeTracker()
        {
            var pingSuccess = false;

            try
            {
                using (var ping = new Ping())
                {
                    if (string.IsNullOrEmpty(_address))
                    {
                        _errorReportingService.LogWarn("No address to try to ping the ET with. Ping attempt fails");
                    }
                    else
                    {
                        // Waits at most 5 milliseconds for the echo reply.
                        var reply = ping.Send(_address, 5);

                        if (reply != null && reply.Status == IPStatus.Success)
                        {
                            pingSuccess = true; // These are the only indications of success
                        }
                        else
                        {
                            _errorReportingService.LogWarnFormat("Eye Tracker Monitor failed to ping Eye Tracker on address '{0}'. Response: {1}", _address, reply != null ? reply.Status.ToString() : "reply object was null");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _errorReportingService.LogWarnFormat(e, "Eye Tracker Monitor failed to ping Eye Tracker on address '{0}'", _address);
            }

            return pingSuccess;
        }

        void ActOnPingResponse(bool pingResponseOk)
        {
            if (pingResponseOk)
            {
                _straightFailedPingAttempts = 0;
            }
            else
            {
                // The post-increment compares the old count: failures one to six leave the count
                // at 1 through 6, and the seventh sees 6 > 5, raises the event and starts counting
                // again from zero.
                if (_straightFailedPingAttempts++ > 5) // value needs to be larger than time to re-authenticate after sleep+secondary display issue (at least 3 was needed).
                {
                    _straightFailedPingAttempts = 0;
                    OnEyeTrackerConnectionFailed();
                }

                // A single quick lookup; if it returns empty, the next tick falls back to the
                // ten-try lookup.
                _address = GetEyeTrackerAddress(1);
            }
        }

        void OnEyeTrackerDriverDisableded()
        {
            // Copying the delegate to a local variable before the null check keeps a handler
            // removed on another thread from causing a null call; handlers run on the timer
            // thread.
            var handler = EyeTrackerDriverDisabled;
            if (handler != null)
            {
                var e = new EventArgs();
                handler(this, e);
            }
        }

        void OnEyeTrackerConnectionFailed()
        {
            var handler = EyeTrackerConnectionFailed;
            if (handler != null)
            {
                var e = new EventArgs();
                handler(this, e);
            }
        }

        void RunTimer()
        {
            _timer.Change(10000, 10000); // Fire in 10 seconds, reset every 10 seconds.
        }

        void PauseTimer()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        void RegistryListenerOnValueChanged(object sender, EventArgs eventArgs)
        {
            // Picks up outside edits to the registry key; the setter ignores the call when nothing
            // changed.
            Enabled = IsMonitorEnabledInRegistry;
        }
    }
}
