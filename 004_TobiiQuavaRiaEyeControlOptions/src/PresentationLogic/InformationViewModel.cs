/*
 * Shows version, operating-system and eye-tracker details and drives eye-tracker firmware upgrades
 * from package files stored next to the executing assembly. Load fills the display properties and
 * then runs CheckForFirmwareUpgrade, which asks GetNewEyeTrackerFirmwareVersion for the newest
 * package and AllowFirmwareUpgrade whether it may be installed. The chosen file path stays in
 * _availableUpgradeFilePath until UpgradeFirmware hands it to EyeTracker.BeginFirmwareUpgrade.
 * Progress and end events from EyeTracker move UpgradeState from Upgrading to Succeeded or Failed,
 * and EndFirmwareUpgrade returns it to Idle. Device-information events refresh the serial number
 * and firmware version and run the upgrade check again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.EyeControlOptions.Utilities;
using Clipboard = System.Windows.Forms.Clipboard;
using PowerStatus = System.Windows.Forms.PowerStatus;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    public class InformationViewModel : ViewModelBase
    {
        /// <summary>
        /// Display backing fields start empty, so bindings show blank text until Load fills them.
        /// </summary>
        private string _assemblyVersion = String.Empty;
        private string _installedVersion = String.Empty;
        private string _os = String.Empty;
        private string _eyeTrackerSerial = String.Empty;
        /// <summary>
        /// Subscribes to the static EyeTracker events at once, so device changes and upgrade
        /// progress reach this instance even before Load has run.
        /// </summary>
        internal InformationViewModel(PlatformInfo platformInfo)
        {
            _osInfo = new OsInfo();
            _platformInfo = platformInfo;
            _eyeTrackerFirmwareVersion = String.Empty;
            _availableUpgradeFilePath = String.Empty;

            EyeTracker.DeviceInformationChanged += EyeTrackerInformationChangedHandler;
            EyeTracker.FirmwareUpgradeEnded += FirmwareUpgradeEndedHandler;
            EyeTracker.FirmwareUpgradeProgress += FirmwareUpgradeProgressHandler;

            StartFirmwareUpgradeCommand = new DelegateCommand(UpgradeFirmware);
            EndFirmwareUpgradeCommand = new DelegateCommand(EndFirmwareUpgrade);
            CopyInformationToClipboardCommand = new DelegateCommand(CopyInformationToClipboard);
            OpenLicenseManagerCommand = new DelegateCommand(OpenLicenseManager);
        }

        public string AssemblyVersion
        {
            get
            {
                return _assemblyVersion;
            }
            private set
            {
                _assemblyVersion = value;
                OnPropertyChanged("AssemblyVersion");
            }
        }

        public string InstalledVersion
        {
            get
            {
                return _installedVersion;
            }
            private set
            {
                _installedVersion = value;
                OnPropertyChanged("InstalledVersion");
            }
        }

        public string OperatingSystem
        {
            get
            {
                return _os;
            }
            private set
            {
                _os = value;
                OnPropertyChanged("OperatingSystem");
            }
        }

        public string EyeTrackerSerialNumber
        {
            get
            {
                return _eyeTrackerSerial;
            }
            private set
            {
                _eyeTrackerSerial = value;
                OnPropertyChanged("EyeTrackerSerialNumber");
            }
        }

        /// <summary>
        /// Reads the power status on every get. Mains power online always gives false, whatever the
        /// charge level; on battery it is true only when the charge status equals Low or Critical.
        /// </summary>
        public bool IsOnLowBattery
        {
            get
            {
                // Analysing if power is online
                if (SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
                {
                    return false;
                }

                // Analysing battery status
                return SystemInformation.PowerStatus.BatteryChargeStatus == BatteryChargeStatus.Low ||
                       SystemInformation.PowerStatus.BatteryChargeStatus == BatteryChargeStatus.Critical;
            }
        }

        /// <summary>
        /// Shows the warning only while no upgrade is running or finished. No notification is
        /// raised when the battery state itself changes, so bindings re-read this only when the
        /// UpgradeState setter announces it.
        /// </summary>
        public Visibility LowBatteryWarningVisibility
        {
            get
            {

                if (IsOnLowBattery && UpgradeState == FirmwareUpgradeState.Idle)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Overall percentage across all upgrade steps, set by FirmwareUpgradeProgressHandler; the
        /// setter notifies even when the value is unchanged.
        /// </summary>
        public int CurrentUpgradeProgress
        {
            get
            {
                return _currentUpgradeProgress;
            }
            set
            {
                _currentUpgradeProgress = value;
                OnPropertyChanged("CurrentUpgradeProgress");
            }
        }

        /// <summary>
        /// Text form such as "62%", set together with CurrentUpgradeProgress; it notifies only on a
        /// real change.
        /// </summary>
        public string CurrentUpgradeProgressText
        {
            get
            {
                return _currentUpgradeProgressText;
            }
            set
            {
                if (_currentUpgradeProgressText != value)
                {
                    _currentUpgradeProgressText = value;
                    OnPropertyChanged("CurrentUpgradeProgressText");
                }
            }
        }

        /// <summary>
        /// Copied from each progress event; while it is true, the numeric progress keeps its last
        /// value.
        /// </summary>
        public bool ProgressIsIndeterminate
        {
            get
            {
                return _progressIsIndeterminate;
            }
            private set
            {
                if (_progressIsIndeterminate != value)
                {
                    _progressIsIndeterminate = value;
                    OnPropertyChanged("ProgressIsIndeterminate");
                }
            }
        }

        /// <summary>
        /// LowBatteryWarningVisibility depends on this state, so it is notified as well; assigning
        /// the current state raises nothing.
        /// </summary>
        public FirmwareUpgradeState UpgradeState
        {
            get
            {
                return _upgradeState;
            }
            private set
            {
                if (value != _upgradeState)
                {
                    _upgradeState = value;
                    OnPropertyChanged("UpgradeState");
                    OnPropertyChanged("LowBatteryWarningVisibility");
                }
            }
        }

        /// <summary>
        /// Takes the raw device firmware string and stores formatted text. A string that cannot be
        /// parsed gives an empty value; otherwise StringFormatVersion trims it to two or three
        /// components.
        /// </summary>
        public string EyeTrackerFirmwareVersion
        {
            get
            {
                return _eyeTrackerFirmwareVersion;
            }
            private set
            {
                var eyeTrackerVersion = EyeTrackerInfoHelper.ParseFirmwareVersionNumber(value);

                _eyeTrackerFirmwareVersion = eyeTrackerVersion != null
                                                 ? StringFormatVersion(eyeTrackerVersion)
                                                 : String.Empty;
                OnPropertyChanged("EyeTrackerFirmwareVersion");
            }
        }

        /// <summary>
        /// Raises FirmwareUpgradeAvailableChanged before PropertyChanged, and only when the value
        /// actually changes, so listeners outside data binding can follow availability.
        /// </summary>
        public bool IsEyeTrackerFirmwareUpgradeAvailable
        {
            get
            {
                return _isEyeTrackerFirmwareUpgradeAvailable;
            }
            set
            {
                if (_isEyeTrackerFirmwareUpgradeAvailable != value)
                {
                    _isEyeTrackerFirmwareUpgradeAvailable = value;
                    if (FirmwareUpgradeAvailableChanged != null)
                    {
                        FirmwareUpgradeAvailableChanged(this, EventArgs.Empty);
                    }
                    OnPropertyChanged("IsEyeTrackerFirmwareUpgradeAvailable");
                }
            }
        }

        /// <summary>
        /// True for every platform type except the two named ones.
        /// </summary>
        public bool IsPcEyePlatformType
        {
            get
            {
                return _platformInfo.PlatformType != PlatformType.PeltemexIS4 && 
                       _platformInfo.PlatformType != PlatformType.PeltemexPCEye4;
            }
        }

        public ICommand StartFirmwareUpgradeCommand { get; private set; }
        public ICommand EndFirmwareUpgradeCommand { get; private set; }
        public ICommand CopyInformationToClipboardCommand { get; private set; }
        public ICommand OpenLicenseManagerCommand { get; private set; }

        /// <summary>
        /// Builds five lines, each a resource label, Space and the matching property value, ended
        /// by Environment.NewLine. Placeholders {2}, {4} and so on are labels; {3}, {5} and so on
        /// are values. Does nothing when no WPF Application is running, and FindResource throws if
        /// a label key is missing.
        /// </summary>
        public void CopyInformationToClipboard()
        {
            var application = System.Windows.Application.Current;
            if (application != null)
            {
                var clipboardText = string.Format(CultureInfo.InvariantCulture,
                                                  "{2}{0}{3}{1}{4}{0}{5}{1}{6}{0}{7}{1}{8}{0}{9}{1}{10}{0}{11}{1}",
                                                  Space, Environment.NewLine,
                                                  application.FindResource("Information_GazeInteractionSettingsApplicationName"),
                                                  AssemblyVersion,
                                                  application.FindResource("Information_GazeInteractionSoftwareName"),
                                                  InstalledVersion,
                                                  application.FindResource("Information_OperatingSystemVersion"),
                                                  OperatingSystem,
                                                  application.FindResource("Information_EyeTrackerSerialnumber"),
                                                  EyeTrackerSerialNumber,
                                                  application.FindResource("Information_EyeTrackerFirmwareVersion"),
                                                  EyeTrackerFirmwareVersion);
                Clipboard.SetText(clipboardText, System.Windows.Forms.TextDataFormat.Text);
            }
        }

        public void OpenLicenseManager()
        {
            Licensing.OpenLicenseManager(true);
        }

        /// <summary>
        /// Sets Upgrading and clears availability before the device call, so bindings and the
        /// low-battery warning update at once. It uses the path recorded by the last upgrade check
        /// that found a newer package.
        /// </summary>
        public void UpgradeFirmware()
        {
            UpgradeState = FirmwareUpgradeState.Upgrading;
            IsEyeTrackerFirmwareUpgradeAvailable = false;
            CurrentUpgradeProgress = 0;
            EyeTracker.BeginFirmwareUpgrade(_availableUpgradeFilePath);
        }

        /// <summary>
        /// The firmware version is set before CheckForFirmwareUpgrade runs. UpgradeState is reset
        /// to Idle, so a page loaded again after an upgrade starts from the idle state.
        /// </summary>
        public override void Load()
        {
            var info = new AssemblyInfo(Assembly.GetExecutingAssembly());
            AssemblyVersion = info.AssemblyVersion;
            InstalledVersion = VersionUtilities.GetInstalledVersion(PathsAndConstants.TecSuiteProductName);
            OperatingSystem = _osInfo.Description;
            EyeTrackerSerialNumber = EyeTracker.DeviceInformation.SerialNumber;
            EyeTrackerFirmwareVersion = EyeTracker.DeviceInformation.FirmwareVersion;
            UpgradeState = FirmwareUpgradeState.Idle;
            CheckForFirmwareUpgrade();
        }

        public override void Apply()
        {
        }

        public override void Revert()
        {
        }

        /// <summary>
        /// Starts from the device's current version and parses a version from each package file
        /// name in the product folder. A file wins only when its version is strictly greater than
        /// the best so far, and its path is stored in _availableUpgradeFilePath as a side effect.
        /// Example: current 1.2 and files for 1.3 and 1.5 give 1.5 with that file's path. When the
        /// current version cannot be parsed, latestVersion stays null and no file is chosen. The
        /// folder must exist, as CheckForFirmwareUpgrade makes sure, because Directory.GetFiles
        /// throws for a missing folder.
        /// </summary>
        public Version GetNewEyeTrackerFirmwareVersion()
        {
            // find all tobiipkg-files in "Eye Tracker Firmware Releases" folder, determine which one contains
            // the most recent version-number

            var latestVersion = GetCurrentEyeTrackerFirmwareVersion();
            var folderWithExecutableAssembly = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (folderWithExecutableAssembly == null)
            {
                return latestVersion;
            }

            var firmwareFileFolder =
                Path.Combine(Path.Combine(folderWithExecutableAssembly, EyeTrackerFirmwareDirectory),
                             EyeTracker.DeviceInformation.ProductName);
            var availableUpdateFiles = Directory.GetFiles(firmwareFileFolder, FirmwareFileExtension);

            foreach (var availableUpdateFile in availableUpdateFiles)
            {
                var update = EyeTrackerInfoHelper.ParseFirmwareVersionNumber(Path.GetFileName(availableUpdateFile));

                if (update != null && latestVersion != null && update > latestVersion)
                {
                    latestVersion = update;
                    _availableUpgradeFilePath = availableUpdateFile;
                }
            }
            return latestVersion;
        }

        private static string StringFormatVersion(Version version)
        {
            if (version == new Version())
            {
                return String.Empty;
            }
            if (version.Build != -1)
            {
                return version.ToString(3);
            }
            return version.ToString(2);
        }

        /// <summary>
        /// The folder is the assembly directory, then EyeTrackerFirmwareDirectory, then the
        /// device's product name. Both early returns leave the availability flag and path as they
        /// were. An upgrade is offered only when both versions parse, the new one is greater and
        /// AllowFirmwareUpgrade agrees; otherwise the flag and the path are cleared.
        /// </summary>
        private void CheckForFirmwareUpgrade()
        {
            var folderWithExecutableAssembly = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (folderWithExecutableAssembly == null)
            {
                return;
            }

            var firmwareFileFolder =
                Path.Combine(Path.Combine(folderWithExecutableAssembly, EyeTrackerFirmwareDirectory),
                             EyeTracker.DeviceInformation.ProductName);
            if (!Directory.Exists(firmwareFileFolder))
            {
                return;
            }

            var currentVersion = GetCurrentEyeTrackerFirmwareVersion();
            var newVersion = GetNewEyeTrackerFirmwareVersion();

            if (currentVersion != null && 
                newVersion != null && 
                newVersion > currentVersion && 
                AllowFirmwareUpgrade(EyeTracker.DeviceInformation.SerialNumber, 
                                     newVersion, 
                                     VersionUtilities.GetInstalledVersion(TobiiServiceName)))
            {
                IsEyeTrackerFirmwareUpgradeAvailable = true;
            }
            else
            {
                IsEyeTrackerFirmwareUpgradeAvailable = false;
                _availableUpgradeFilePath = String.Empty;
            }
        }

        /// <summary>
        /// Serial numbers that are not IS4 are always allowed. For IS4, new firmware below 1.1 is
        /// allowed, and so is a service version that is missing or cannot be parsed. Any other case
        /// needs a service version strictly above 1.15.
        /// </summary>
        internal static bool AllowFirmwareUpgrade(string serialNumber, Version newFirmwareVersion,
                                                  string tobiiServiceVersionStr)
        {
            //Check if this is an IS4
            if (!EyeTrackerInfoHelper.IsIntegratedSystem4(serialNumber))
            {
                return true;
            }

            //Check if new firmware version would be lower than 1.1, if so it is fine to upgrade
            var requiredCompletionPackageFwVersion = new Version(1, 1);
            if (newFirmwareVersion < requiredCompletionPackageFwVersion)
            {
                return true;
            }

            //Check if we got a version-string for tobii service
            if (string.IsNullOrWhiteSpace(tobiiServiceVersionStr))
            {
                return true;
            }

            //Check if version of the Tobii service could be parsed
            Version tobiiServiceVersion;
            if (!Version.TryParse(tobiiServiceVersionStr, out tobiiServiceVersion))
            {
                return true;
            }

            //Upgrade only if the Tobii service version is newer than 1.15
            var requiredTobiiServiceVersion = new Version(1, 15);
            // Version compares each component as a number: "1.20" passes, while "1.15" and "1.9"
            // fail, because 9 is less than 15.
            return (tobiiServiceVersion > requiredTobiiServiceVersion);
        }

        /// <summary>
        /// Reads the live device value on each call, so comparisons use full Version objects rather
        /// than the trimmed display text; the result is null when it cannot be parsed.
        /// </summary>
        private static Version GetCurrentEyeTrackerFirmwareVersion()
        {
            return EyeTrackerInfoHelper.ParseFirmwareVersionNumber(EyeTracker.DeviceInformation.FirmwareVersion);
        }

        /// <summary>
        /// Returning to Idle makes the low-battery warning eligible to show again.
        /// </summary>
        private void EndFirmwareUpgrade()
        {
            UpgradeState = FirmwareUpgradeState.Idle;
        }

        /// <summary>
        /// Indeterminate events change only the flag. Example: NumberOfSteps 4, CurrentStep 2 and
        /// Percent 50 give (200 + 50) / 4 = 62 with integer division. Requiring at least one step
        /// prevents division by zero.
        /// </summary>
        private void FirmwareUpgradeProgressHandler(object sender, FirmwareUpgradeProgressEventArgs e)
        {
            ProgressIsIndeterminate = e.IsIndeterminate;
            if (!e.IsIndeterminate && e.NumberOfSteps >= 1)
            {
                CurrentUpgradeProgress = (e.CurrentStep * 100 + e.Percent) / e.NumberOfSteps;
                CurrentUpgradeProgressText = string.Format(CultureInfo.InvariantCulture, "{0}%",
                                                           CurrentUpgradeProgress);
            }
        }

        /// <summary>
        /// Success clears availability. Failure runs the check again, so the same package can be
        /// offered once more.
        /// </summary>
        private void FirmwareUpgradeEndedHandler(object sender,
                                                 FirmwareUpgradeEndedEventArgs firmwareUpgradeEndedEventArgs)
        {
            var upgradeResult = firmwareUpgradeEndedEventArgs.ExitCode;
            if (upgradeResult == FirmwareUpgradeResult.Success)
            {
                IsEyeTrackerFirmwareUpgradeAvailable = false;
                UpgradeState = FirmwareUpgradeState.Succeeded;
            }
            else
            {
                UpgradeState = FirmwareUpgradeState.Failed;
                CheckForFirmwareUpgrade();
            }
        }

        /// <summary>
        /// Event values replace those read in Load, and the check then runs against the new
        /// firmware.
        /// </summary>
        private void EyeTrackerInformationChangedHandler(object sender, EyeTrackerInformationChangedEventArgs e)
        {
            EyeTrackerSerialNumber = e.SerialNumber;
            EyeTrackerFirmwareVersion = e.FirmwareVersion;
            CheckForFirmwareUpgrade();
        }

        private int _currentUpgradeProgress;
        private bool _isEyeTrackerFirmwareUpgradeAvailable;
        private FirmwareUpgradeState _upgradeState;
        private string _eyeTrackerFirmwareVersion;
        /// <summary>
        /// Package chosen by GetNewEyeTrackerFirmwareVersion; cleared by CheckForFirmwareUpgrade
        /// when no upgrade is offered.
        /// </summary>
        private string _availableUpgradeFilePath;
        private string _currentUpgradeProgressText;
        private bool _progressIsIndeterminate;
        /// <summary>
        /// Raised only from the IsEyeTrackerFirmwareUpgradeAvailable setter.
        /// </summary>
        public event EventHandler FirmwareUpgradeAvailableChanged;
        private readonly OsInfo _osInfo;

        private readonly PlatformInfo _platformInfo;

        /// <summary>
        /// Separates label and value in the clipboard text.
        /// </summary>
        private const string Space = " ";
        private const string EyeTrackerFirmwareDirectory = "Eye Tracker Firmware Releases";
        /// <summary>
        /// Search pattern passed to Directory.GetFiles.
        /// </summary>
        private const string FirmwareFileExtension = "*.tobiipkg";
        /// <summary>
        /// Product name whose installed version is passed to AllowFirmwareUpgrade.
        /// </summary>
        private const string TobiiServiceName = "Tobii Service";
    }
}
