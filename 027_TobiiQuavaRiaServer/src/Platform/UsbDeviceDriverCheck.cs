using System;
using System.Diagnostics;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Usb;

namespace Tobii.QuavaRia.Server.Platform
{
    /// <summary>
    /// Checks the driver of the Tobii IS eye trackers: a tracker that is plugged in but whose driver
    /// does not run needs its driver restored, which Windows does for present devices when it scans
    /// for hardware changes (an elevated step).
    /// </summary>
    public class UsbDeviceDriverCheck
    {
        private readonly IUsbDeviceMonitor _usbDeviceMonitor;
        private readonly IErrorReportingService _errorReportingService;

        public UsbDeviceDriverCheck(IUsbDeviceMonitor usbDeviceMonitor, IErrorReportingService errorReportingService)
        {
            if (usbDeviceMonitor == null)
            {
                throw new ArgumentNullException("usbDeviceMonitor");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            _usbDeviceMonitor = usbDeviceMonitor;
            _errorReportingService = errorReportingService;
        }

        /// <summary>
        /// Tells whether the driver is in order: either a Tobii IS tracker runs on it, or none is
        /// plugged in without it.
        /// </summary>
        /// <param name="tobiiIsDeviceEnabled">Whether a Tobii IS tracker is present with its driver running.</param>
        public bool TobiiDeviceDriverIsOk(bool tobiiIsDeviceEnabled)
        {
            if (tobiiIsDeviceEnabled)
            {
                return true;
            }

            bool attachedWithoutDriver =
                _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatform) == UsbDeviceStatus.Attached ||
                _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatformRev2) == UsbDeviceStatus.Attached;
            if (attachedWithoutDriver)
            {
                _errorReportingService.LogWarn("A Tobii IS eye tracker is plugged in but its driver does not run.");
            }

            return !attachedWithoutDriver;
        }

        /// <summary>
        /// Has Windows scan for hardware changes, elevated (the user is asked through UAC), which
        /// reinstalls the drivers of present devices.
        /// </summary>
        /// <exception cref="System.ComponentModel.Win32Exception">The user declined, or the scan could not start.</exception>
        public static void RunUacDriverRestore(IErrorReportingService errorReportingService)
        {
            errorReportingService.LogInfo("Scanning for hardware changes to restore the eye tracker driver.");
            var startInfo = new ProcessStartInfo("pnputil.exe", "/scan-devices")
            {
                Verb = "runas",
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            using (var process = Process.Start(startInfo))
            {
                if (process == null)
                {
                    throw new InvalidOperationException("The hardware scan did not start.");
                }
            }
        }
    }
}
