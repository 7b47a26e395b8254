/*
 * Wraps a device firmware upgrader from DranemexFactory: it checks each upgrade request, hands
 * accepted ones to that upgrader and re-raises its progress and completion as this class's own
 * events, with logging. BeginFirmwareUpgrade logs the request, raises FirmwareUpgradeStarted and
 * then either ends at once with Error or BadFile, or starts an upgrade by serial number. The
 * outcome comes back later through UpgradeEndedHandler, which maps the device exit code to a
 * FirmwareUpgradeResult. Handlers are attached to the wrapped upgrader only when it reports
 * CanPerformUpgrade, and ReCreateFirmwareUpgrader and Dispose detach them under the same
 * condition.
 */
using System;
using System.Globalization;
using System.IO;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Common;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class EyeTrackerUpgrader : IDisposable, IFirmwareUpgrade
    {
        private readonly IErrorReportingService _errorReporting;
        /// <summary>
        /// Replaced as a whole by ReCreateFirmwareUpgrader; whether its events are subscribed
        /// depends on the CanPerformUpgrade value it reported when that happened.
        /// </summary>
        private IDranemexFirmwareUpgrader _upgrader;
        /// <summary>
        /// Started fires before any check in BeginFirmwareUpgrade. A rejected request raises Ended
        /// at once. An accepted one raises Ended only when the wrapped upgrader reports
        /// UpgradeEnded.
        /// </summary>
        public event EventHandler<FirmwareUpgradeStartedEventArgs> FirmwareUpgradeStarted;
        public event EventHandler<FirmwareUpgradeProgressEventArgs> FirmwareUpgradeProgress;
        public event EventHandler<FirmwareUpgradeEndedEventArgs> FirmwareUpgradeEnded;

        /// <summary>
        /// True if HostDiagnostics allows us to upgrade firmware using TETv2.
        /// </summary>
        public bool CanUpgradeFirmware 
        {
            get
            {
                // False when no upgrader exists or the upgrader says it cannot upgrade.
                return _upgrader != null && _upgrader.CanPerformUpgrade;
            }
        }

        /// <summary>
        /// True if an upgrade is in progress.
        /// </summary>
        public bool IsFirmwareUpgradeInProgress
        {
            get
            {
                // Reads the upgrader with no null check; BeginFirmwareUpgrade only reaches this
                // once CanUpgradeFirmware has confirmed an upgrader exists.
                return _upgrader.IsUpgrading;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Tobii.QuavaRia.Server.EyeTracking.EyeTrackerUpgrader class.
        /// </summary>
        /// <param name="errorReporting">Facility for reporting errors and information.</param>
        public EyeTrackerUpgrader(IErrorReportingService errorReporting)
        {
            _errorReporting = errorReporting;
            // Builds the first upgrader so the properties and BeginFirmwareUpgrade can be used
            // right after construction.
            ReCreateFirmwareUpgrader();
        }

        public void ReCreateFirmwareUpgrader()
        {
            // The handlers are removed under the same condition under which they were added, so an
            // upgrader that could not upgrade is never unsubscribed from.
            if (_upgrader != null && _upgrader.CanPerformUpgrade)
            {
                _upgrader.UpgradeProgressed -= UpgradeProgressedHandler;
                _upgrader.UpgradeEnded -= UpgradeEndedHandler;
            }

            _upgrader = DranemexFactory.CreateFirmwareUpgrader();
            if (_upgrader.CanPerformUpgrade)
            {
                _upgrader.UpgradeProgressed += UpgradeProgressedHandler;
                _upgrader.UpgradeEnded += UpgradeEndedHandler;
            }
        }

        public void BeginFirmwareUpgrade(IEyeTrackerConnection connection, string firmwareFilePath)
        {
            // Serial number and firmware version are read from the connection before any check, so
            // a null connection fails here.
            _errorReporting.LogInfoFormat("Firmware upgrade started. Eye Tracker serial number: {0}. Old firmware version: {1}. New firmware file path: \"{2}\".", connection.SerialNumber, connection.FirmwareVersion, firmwareFilePath);

            OnFirmwareUpgradeStarted();

            // Short-circuit order matters: IsFirmwareUpgradeInProgress is only evaluated once
            // CanUpgradeFirmware is true.
            if (!CanUpgradeFirmware || IsFirmwareUpgradeInProgress)
            {
                OnFirmwareUpgradeEnded(FirmwareUpgradeResult.Error);
                return;
            }

            // A null, empty or missing path is rejected as BadFile without contacting the device.
            if (string.IsNullOrEmpty(firmwareFilePath) || !File.Exists(firmwareFilePath))
            {
                OnFirmwareUpgradeEnded(FirmwareUpgradeResult.BadFile);
                return;
            }

            // Returns without waiting; success or failure arrives through UpgradeEndedHandler.
            _upgrader.BeginUpgradeFromSerial(connection.SerialNumber, firmwareFilePath);
        }

        protected virtual void OnFirmwareUpgradeStarted()
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from leaving it null
            // between the check and the call.
            EventHandler<FirmwareUpgradeStartedEventArgs> upgradeStartedEvent = FirmwareUpgradeStarted;
            if (upgradeStartedEvent != null)
            {
                upgradeStartedEvent(this, new FirmwareUpgradeStartedEventArgs());
            }
        }

        protected virtual void OnFirmwareUpgradeEnded(FirmwareUpgradeResult exitCode)
        {
            EventHandler<FirmwareUpgradeEndedEventArgs> upgradeEndedEvent = FirmwareUpgradeEnded;
            if (upgradeEndedEvent != null)
            {
                upgradeEndedEvent(this, new FirmwareUpgradeEndedEventArgs(exitCode));
            }
        }

        /// <summary>
        /// Hooks up to the OnFirmwareUpgradeProgress Event when FirmwareUpgrader is used via QuavaRia.
        /// </summary>
        /// <param name="eventArgs">Provides status messages about the firmware upgrade progress.</param>
        protected virtual void OnFirmwareUpgradeProgress(FirmwareUpgradeProgressEventArgs eventArgs)
        {
            //Not all messages should be logged, only the ones carrying some info, and not ending up in a manual
            //Number of steps && current step is always send in messages.
            if (!String.IsNullOrWhiteSpace(eventArgs.Message))
            {
                _errorReporting.LogInfo(String.Format(CultureInfo.InvariantCulture, "Firmware upgrade progress message:{0}\t- \"{1}\"", Environment.NewLine, eventArgs.Message));
            }

            EventHandler<FirmwareUpgradeProgressEventArgs> upgradeProgressEvent = FirmwareUpgradeProgress;
            if (upgradeProgressEvent != null)
            {
                upgradeProgressEvent(this, eventArgs);
            }
        }

        private void UpgradeEndedHandler(object sender, UpgradeEndedEventArgs e)
        {
            // Success is logged as info; any other exit code is logged as an error, together with
            // the code, before it is translated.
            if (e.ExitCode == FirmwareUpgradeExitCode.Success)
            {
                _errorReporting.LogInfo("Firmware upgrade finished successfully.");
            }
            else
            {
                _errorReporting.LogErrorFormat("Firmware upgrade failed. The exit code was: {0}", e.ExitCode);
            }
            
            OnFirmwareUpgradeEnded(TranslateExitCode(e.ExitCode));
        }

        private void UpgradeProgressedHandler(object sender, UpgradeProgressedEventArgs e)
        {
            // Indeterminate progress carries only a message; otherwise step, step count and
            // percent are forwarded too.
            if (e.IsIndeterminate)
            {
                OnFirmwareUpgradeProgress(new FirmwareUpgradeProgressEventArgs(e.Message));
            }
            else
            {
                OnFirmwareUpgradeProgress(new FirmwareUpgradeProgressEventArgs(e.Message, e.CurrentStep, e.NumberOfSteps, e.Percent));
            }
        }

        /// <summary>
        /// Collapses device exit codes into three results, for example EyetrackerInBootMode gives
        /// Error and MissingOrCorruptedFirmware gives BadFile; any value not listed also gives
        /// Error.
        /// </summary>
        private FirmwareUpgradeResult TranslateExitCode(FirmwareUpgradeExitCode exitCode)
        {
            switch (exitCode)
            {
                case FirmwareUpgradeExitCode.EyetrackerNoResponse:
                case FirmwareUpgradeExitCode.EyetrackerInBootMode:
                case FirmwareUpgradeExitCode.EyetrackerInvalidMode:
                case FirmwareUpgradeExitCode.EyetrackerCommunicationError:
                case FirmwareUpgradeExitCode.UnknownError:
                    return FirmwareUpgradeResult.Error;
                case FirmwareUpgradeExitCode.MissingOrCorruptedFirmware:
                    return FirmwareUpgradeResult.BadFile;
                case FirmwareUpgradeExitCode.Success:
                    return FirmwareUpgradeResult.Success;
                default:
                    return FirmwareUpgradeResult.Error;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only detaches the handlers, and only when disposeManaged is true.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_upgrader != null && _upgrader.CanPerformUpgrade)
                {
                    _upgrader.UpgradeEnded -= UpgradeEndedHandler;
                    _upgrader.UpgradeProgressed -= UpgradeProgressedHandler;
                }
            }
        }
    }
}
