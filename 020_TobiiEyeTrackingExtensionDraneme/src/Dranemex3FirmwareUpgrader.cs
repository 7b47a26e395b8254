/*
 * Upgrades the firmware of one eye tracker chosen by its product id. BeginUpgradeFromSerial marks
 * an upgrade in progress and raises UpgradeStarted. It then checks the file and browsing support,
 * starts the timeout timer and browses for devices. The first found or updated event whose
 * ProductId matches and whose status is "ok" stops browsing and hands the device to
 * UpgradeManager. An early check failure, an incompatible package, the timeout or the SDK
 * completion event each end in EndUpgrade, which clears IsUpgrading and raises UpgradeEnded with
 * an exit code.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Timers;
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.IO;

    public sealed class Dranemex3FirmwareUpgrader : IDranemexFirmwareUpgrader
    {
        /// <summary>
        /// SDK error numbers that TranslateResultToExitCode groups into exit codes; any other
        /// number falls to the generic code.
        /// </summary>
        private const int TOBII_SDK_ERROR_UPGRADE_GENERIC = 40;
        private const int TOBII_SDK_ERROR_UPGRADE_SESSION_MISMATCH = 41;
        private const int TOBII_SDK_ERROR_UPGRADE_MISSING_PART_ID = 42;
        private const int TOBII_SDK_ERROR_UPGRADE_PACKAGE_VALIDATION = 43;
        private const int TOBII_SDK_ERROR_UPGRADE_WRONG_MODEL = 44;
        private const int TOBII_SDK_ERROR_UPGRADE_WRONG_GENERATION = 45;
        private const int TOBII_SDK_ERROR_UPGRADE_CANT_DOWNGRADE = 46;
        private const int TOBII_SDK_ERROR_UPGRADE_DEVICE_DATA_MISSING = 47;
        private const int TOBII_SDK_ERROR_OPERATION_ABORTED = 31;

        private const int BrowsingTimeout = 60000; // 60 secs in ms

        /// <summary>
        /// Guards _isUpgrading, which is written both by BeginUpgradeFromSerial and by handlers
        /// such as the timer's Elapsed handler that can run on another thread.
        /// </summary>
        private readonly ReaderWriterLockSlim _upgradeLock = new ReaderWriterLockSlim();

        private readonly BrowserWrapper _browser;
        /// <summary>
        /// Only ends an upgrade while browsing. StartBrowsing attaches ElapsedHandler and
        /// StopBrowsing detaches it, so the timer can keep running after a device is found without
        /// ending the upgrade.
        /// </summary>
        private readonly System.Timers.Timer _browsingTimer;
        private string _firmwareFilePath;
        private string _serialNumber;
        private IProgressReporter _progressReporter;
        private bool _isUpgrading;
        /// <summary>
        /// Set once a matching device with status "ok" is found, so later events for it cannot
        /// start a second upgrade; reset by each BeginUpgradeFromSerial.
        /// </summary>
        private bool _eyeTrackerFound;

        public Dranemex3FirmwareUpgrader()
        {
            _browser = new BrowserWrapper();
            _browsingTimer = new System.Timers.Timer(BrowsingTimeout);
        }

        #region Events

        public event EventHandler<UpgradeStartedEventArgs> UpgradeStarted;

        public event EventHandler<UpgradeEndedEventArgs> UpgradeEnded;

        public event EventHandler<UpgradeProgressedEventArgs> UpgradeProgressed;

        #endregion Events

        #region Properties

        public bool CanPerformUpgrade
        {
            get
            {
                return _browser.IsBrowsingAvailable;
            }
        }

        public bool IsUpgrading
        {
            get
            {
                _upgradeLock.EnterReadLock();

                try
                {
                    return _isUpgrading;
                }
                finally
                {
                    _upgradeLock.ExitReadLock();
                }
            }

            private set
            {
                _upgradeLock.EnterWriteLock();

                try
                {
                    _isUpgrading = value;
                }
                finally
                {
                    _upgradeLock.ExitWriteLock();
                }
            }
        }

        #endregion Properties

        #region Public Methods

        public void BeginUpgradeFromSerial(string serialNumber, string firmwareFilePath)
        {
            // Throws DranemexException before any event is raised when the previous upgrade has
            // not yet ended.
            ThrowIfUpgrading();

            IsUpgrading = true;
            // Started is raised before the checks, so even a failure found at once reaches
            // subscribers as a started event followed by an ended event.
            OnUpgradeStarted(serialNumber, firmwareFilePath);

            // A missing file ends the upgrade synchronously, so IsUpgrading is already false again
            // when this method returns.
            if (!File.Exists(firmwareFilePath))
            {
                EndUpgrade(FirmwareUpgradeExitCode.InvalidParameters);
                return;
            }

            if (!_browser.IsBrowsingAvailable)
            {
                EndUpgrade(FirmwareUpgradeExitCode.GenericFirmwareUpgradeErrorCode);
                return;
            }

            _eyeTrackerFound = false;
            _serialNumber = serialNumber;
            _firmwareFilePath = firmwareFilePath;

            // Setting Interval before Start restarts the countdown from the full timeout for each
            // new upgrade.
            _browsingTimer.Interval = BrowsingTimeout;
            _browsingTimer.Start();

            StartBrowsing();
        }

        #endregion Public Methods

        #region IDisposable Implementation

        public void Dispose()
        {
            if (_browser != null)
            {
                _browser.Dispose();
            }

            if (_browsingTimer != null)
            {
                _browsingTimer.Dispose();
            }
        }

        #endregion IDisposable Implementation

        #region Private Methods

        private void UpgradeFirmware(EyeTrackerInfo eyeTrackerInfo, string firmwareFilePath)
        {
            var error = 0;
            // On failure, error carries the SDK reason; for example
            // TOBII_SDK_ERROR_UPGRADE_WRONG_MODEL becomes UpgradePackageInconsistent.
            if (UpgradeManager.UpgradePackageIsCompatibleWithDevice(firmwareFilePath, eyeTrackerInfo, out error))
            {
                _progressReporter = UpgradeManager.BeginUpgrade(firmwareFilePath, eyeTrackerInfo, EventThreadingOptions.CallingThread);
                _progressReporter.UpgradeCompleted += UpgradeCompletedHandler;
                _progressReporter.UpgradeProgress += UpgradeProgressHandler;
            }
            else
            {
                EndUpgrade(TranslateResultToExitCode(false, error));
            }
        }

        private void EndUpgrade(FirmwareUpgradeExitCode exitCode)
        {
            // Cleared before UpgradeEnded is raised, so a subscriber can start the next upgrade
            // from its handler without ThrowIfUpgrading throwing.
            IsUpgrading = false;

            OnUpgradeEnded(exitCode);
        }

        private void StartBrowsing()
        {
            _browser.EyeTrackerFound += EyeTrackerFoundHandler;
            // Updated events share the found handler, so a matching device is picked up whether
            // the SDK reports it as new or as changed.
            _browser.EyeTrackerUpdated += EyeTrackerFoundHandler;
            _browsingTimer.Elapsed += ElapsedHandler;

            _browser.Start();
        }

        private void StopBrowsing()
        {
            // Detaching Elapsed here is what stops the timeout from ending an upgrade that has
            // already found its device.
            _browsingTimer.Elapsed -= ElapsedHandler;
            _browser.EyeTrackerUpdated -= EyeTrackerFoundHandler;
            _browser.EyeTrackerFound -= EyeTrackerFoundHandler;

            _browser.Stop();
        }

        private FirmwareUpgradeExitCode TranslateResultToExitCode(bool upgradeSucceeded, int error)
        {
            if (upgradeSucceeded)
            {
                return FirmwareUpgradeExitCode.Completed;
            }

            // Example: TOBII_SDK_ERROR_UPGRADE_CANT_DOWNGRADE gives UpgradePackageInconsistent,
            // while TOBII_SDK_ERROR_OPERATION_ABORTED and any unlisted number both give the
            // generic code.
            switch (error)
            {
                case TOBII_SDK_ERROR_OPERATION_ABORTED:
                case TOBII_SDK_ERROR_UPGRADE_GENERIC:
                case TOBII_SDK_ERROR_UPGRADE_SESSION_MISMATCH:
                case TOBII_SDK_ERROR_UPGRADE_DEVICE_DATA_MISSING:
                    return FirmwareUpgradeExitCode.GenericFirmwareUpgradeErrorCode;

                case TOBII_SDK_ERROR_UPGRADE_PACKAGE_VALIDATION:
                case TOBII_SDK_ERROR_UPGRADE_WRONG_MODEL:
                case TOBII_SDK_ERROR_UPGRADE_WRONG_GENERATION:
                case TOBII_SDK_ERROR_UPGRADE_CANT_DOWNGRADE:
                    return FirmwareUpgradeExitCode.UpgradePackageInconsistent;

                case TOBII_SDK_ERROR_UPGRADE_MISSING_PART_ID:
                    return FirmwareUpgradeExitCode.UpgradePackageMissingPartId;

                default:
                    return FirmwareUpgradeExitCode.GenericFirmwareUpgradeErrorCode;
            }
        }

        private void ThrowIfUpgrading()
        {
            if (IsUpgrading)
            {
                throw new DranemexException("Cannot start upgrade - already in progress.");
            }
        }

        #endregion Private Methods

        #region Event Handlers

        private void EyeTrackerFoundHandler(object sender, EyeTrackerInfoEventArgs e)
        {
            var serialNumber = e.EyeTrackerInfo.ProductId;
            var status = e.EyeTrackerInfo.Status;

            // ProductId is compared with the requested serial by exact, case-sensitive string
            // equality.
            if (serialNumber == _serialNumber && _eyeTrackerFound == false)
            {
                // Browsing stops before the status check. For a status other than exactly "ok" it
                // restarts, reattaching the timeout handler, so the device is watched until it
                // reports "ok" or the timer elapses.
                StopBrowsing();

                if (status == "ok")
                {
                    _eyeTrackerFound = true;
                    UpgradeFirmware(e.EyeTrackerInfo, _firmwareFilePath);
                }
                else
                {
                    StartBrowsing();
                }
            }
        }

        private void ElapsedHandler(object sender, ElapsedEventArgs e)
        {
            // Detaching here also removes this handler from the repeating timer, so it ends the
            // upgrade at most once per browsing session.
            StopBrowsing();

            EndUpgrade(FirmwareUpgradeExitCode.GenericFirmwareUpgradeErrorCode);
        }

        private void UpgradeProgressHandler(object sender, ProgressEventArgs e)
        {
            OnUpgradeProgressed(e.CurrentStep, e.NumberOfSteps, e.Percent);
        }

        private void UpgradeCompletedHandler(object sender, UpgradeCompletedEventArgs e)
        {
            // Detaching both handlers means this reporter no longer reaches this object once its
            // upgrade has ended.
            if (_progressReporter != null)
            {
                _progressReporter.UpgradeCompleted -= UpgradeCompletedHandler;
                _progressReporter.UpgradeProgress -= UpgradeProgressHandler;
            }
            EndUpgrade(TranslateResultToExitCode(e.UpgradeSucceeded, e.Error));
        }

        #endregion Event Handlers

        #region Event Firing

        private void OnUpgradeStarted(string eyeTrackerSerial, string firmwareFilePath)
        {
            // Copying the delegate to a local means a subscriber removed on another thread between
            // the check and the call cannot cause a NullReferenceException.
            var handler = UpgradeStarted;

            if (handler != null)
            {
                handler(this, new UpgradeStartedEventArgs(eyeTrackerSerial, firmwareFilePath));
            }
        }

        private void OnUpgradeEnded(FirmwareUpgradeExitCode exitCode)
        {
            var handler = UpgradeEnded;

            if (handler != null)
            {
                handler(this, new UpgradeEndedEventArgs(exitCode));
            }
        }

        private void OnUpgradeProgressed(int currentStep, int numberOfSteps, int percent)
        {
            var handler = UpgradeProgressed;

            if (handler != null)
            {
                handler(this, new UpgradeProgressedEventArgs(currentStep, numberOfSteps, percent));
            }
        }

        #endregion Event Firing
    }
}
