/*
 * View model for the Windows control settings panel, with one property per setting. Load copies
 * values from the current user profile's WindowsControlSettings into its fields, and the bound
 * setters track edits through HasUnappliedChanges. Apply writes every value back to the profile
 * and marks the profile modified only if at least one value differs. Magnifier size and zoom
 * factor limit each other so that their product never passes MaxTotalZoomSize. The label
 * properties format values through application resources, and they are raised again when the
 * culture changes.
 */
using System;
using System.Windows;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using System.Windows.Threading;
using System.IO;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    public class WindowsControlViewModel : ViewModelBase
    {
        private bool _autoStart;
        private bool _autoSwitchToLeftClickAfterRightClick;
        private bool _disableScrolling;
        private bool _useCustomCursors;

        private bool _hasUnappliedChanges;

        private bool _hideMenu;

        /// <summary>
        /// Starting values until Load runs: slowness 30 (shown as speed 70), a magnifier of 100 and
        /// zoom 3, a product of 300.
        /// </summary>
        private double _slowness = 30;
        private double _zoomMagnifierSize = 100;
        private double _zoomFactor = 3;
        /// <summary>
        /// Upper limit for ZoomMagnifierSize times ZoomFactor, enforced by both of those setters.
        /// </summary>
        private const double MaxTotalZoomSize = 600;

        private WindowsControlMode _windowsControlMode;

        private readonly MainWindowViewModel _mainWindowViewModel;

        public WindowsControlViewModel(MainWindowViewModel mainViewModel)
        {
            _mainWindowViewModel = mainViewModel;
        }

        #region properties
        public WindowsControlMode WindowsControlMode
        {
            get { return _windowsControlMode; }
            // Changing the mode raises change notifications for every property derived from it, so
            // radio buttons and the gaze selection info panels stay in step.
            set
            {
                if (value != _windowsControlMode)
                {
                    _windowsControlMode = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("WindowsControlMode");
                    OnPropertyChanged("UseMouseEmulationWindowsControl");
                    OnPropertyChanged("UseGazeSelectionWindowsControl");
                    OnPropertyChanged("GazeSelectionIsInstalled");
                    OnPropertyChanged("GazeSelectionSettingsInformationEnabled");
                    OnPropertyChanged("GazeSelectionSettingsInformationDisabled");
                }
            }
        }

        public bool UseMouseEmulationWindowsControl
        {
            get { return WindowsControlMode == WindowsControlMode.MouseEmulation; }
            // Writing false is ignored, so only the radio button being checked changes the mode.
            // Unchecking the other button leaves the mode alone.
            set
            {
                if (value)
                {
                    WindowsControlMode = WindowsControlMode.MouseEmulation;
                }
            }
        }

        public bool UseGazeSelectionWindowsControl
        {
            get { return WindowsControlMode == WindowsControlMode.GazeSelection; }
            set
            {
                if (value)
                {
                    WindowsControlMode = WindowsControlMode.GazeSelection;
                }
            }
        }

        public bool GazeSelectionSettingsInformationEnabled
        {
            get { return UseGazeSelectionWindowsControl && GazeSelectionIsInstalled; }
        }

        public bool GazeSelectionSettingsInformationDisabled
        {
            get { return !GazeSelectionSettingsInformationEnabled; }
        }

        public bool GazeSelectionIsInstalled
        {
            get
            {
                // File.Exists runs on every read, so the result follows the disk whenever the mode
                // changes and the property is raised again.
                var location = PathsAndConstants.GazeSelectionExecutableLocation;

                return location != null && File.Exists(location);
            }
        }

        public double Slowness
        {
            get { return _slowness; }
            // Only Speed and SpeedLabel are raised here, since the UI binds to speed, the inverse
            // of slowness.
            set
            {
                if (value != _slowness)
                {
                    _slowness = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("Speed");
                    OnPropertyChanged("SpeedLabel");
                }
            }
        }


        public double Speed
        {
            // Speed and Slowness always add up to 100. For example, slowness 30 gives speed 70,
            // and setting speed to 80 stores slowness 20.
            get { return 100 - Slowness; }
            set { Slowness = 100 - value; }
        }

        public string SpeedLabel
        {
            get
            {
                // FindResource throws if the key is missing. The resource must be a format string
                // with one placeholder, which gets the speed rounded to a whole number.
                return string.Format((string) Application.Current.FindResource("WindowsControlPanel_MouseSpeedFormat"),
                                     Math.Round(Speed));
            }
        }

        public double ZoomMagnifierSize
        {
            get { return _zoomMagnifierSize; }
            set
            {
                if (value != _zoomMagnifierSize)
                {
                    _zoomMagnifierSize = value;

                    // If the new size pushes the product past the limit, the factor is lowered to
                    // fit. For example, size 250 with factor 3 gives 750, so the factor becomes
                    // 600 / 250 = 2.4. That goes through the ZoomFactor setter, which raises its
                    // own notifications.
                    if (_zoomMagnifierSize * ZoomFactor > MaxTotalZoomSize)
                    {
                        ZoomFactor = MaxTotalZoomSize / _zoomMagnifierSize;
                    }
                    HasUnappliedChanges = true;
                    OnPropertyChanged("ZoomMagnifierSize");
                    OnPropertyChanged("ZoomMagnifierSizeLabel");
                }
            }
        }


        public string ZoomMagnifierSizeLabel
        {
            get
            {
                return string.Format((string) Application.Current.FindResource("WindowsControlPanel_MagnifierSizeFormat"),
                                     Math.Round(ZoomMagnifierSize));
            }
        }

        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                if (value != _zoomFactor)
                {
                    _zoomFactor = value;
                    // Mirror of the size clamp. For example, with size 200, setting the factor to
                    // 4 gives 800, so the size becomes 600 / 4 = 150.
                    if (ZoomMagnifierSize * _zoomFactor > MaxTotalZoomSize)
                    {
                        ZoomMagnifierSize = MaxTotalZoomSize / _zoomFactor;
                    }
                    HasUnappliedChanges = true;
                    OnPropertyChanged("ZoomFactor");
                    OnPropertyChanged("ZoomFactorLabel");
                }
            }
        }


        public string ZoomFactorLabel
        {
            get
            {
                // The zoom factor keeps one decimal place, since clamping can produce fractional
                // values such as 2.4.
                return string.Format((string) Application.Current.FindResource("WindowsControlPanel_ZoomFactorFormat"),
                                     Math.Round(ZoomFactor, 1));
            }
        }

        public bool AutoStart
        {
            get { return _autoStart; }
            set
            {
                if (value != _autoStart)
                {
                    _autoStart = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("AutoStart");
                }
            }
        }

        public bool HideMenu
        {
            get { return _hideMenu; }
            set
            {
                if (value != _hideMenu)
                {
                    _hideMenu = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("HideMenu");
                }
            }
        }

        public bool AutoSwitchToLeftClickAfterRightClick
        {
            get { return _autoSwitchToLeftClickAfterRightClick; }
            set
            {
                if (value != _autoSwitchToLeftClickAfterRightClick)
                {
                    _autoSwitchToLeftClickAfterRightClick = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("AutoSwitchToLeftClickAfterRightClick");
                }
            }
        }

        public bool DisableScrolling
        {
            get { return _disableScrolling; }
            set
            {
                if (value != _disableScrolling)
                {
                    _disableScrolling = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("DisableScrolling");
                }
            }
        }

        public bool UseCustomCursors
        {
            get { return _useCustomCursors; }
            set
            {
                if (value != _useCustomCursors)
                {
                    _useCustomCursors = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("UseCustomCursors");
                }
            }
        }

        /// <summary>
        /// The flag is set by every setter that changes a value, and it is cleared only by Load and
        /// Apply.
        /// </summary>
        public override bool HasUnappliedChanges
        {
            get { return _hasUnappliedChanges; }
            protected set { _hasUnappliedChanges = value; }
        }

        public MainWindowViewModel MainViewModel
        {
            get { return _mainWindowViewModel; }
        }
        #endregion

        #region methods

        public override void Load()
        {
            // Values go through the public setters, so the zoom clamps apply during loading. Size
            // is set before factor, so a stored size can first lower the current factor. The
            // stored factor can then lower the size again if the product would pass 600.
            var wincon = MainViewModel.CurrentUserProfile.Profile.WindowsControlSettings;
            Slowness = wincon.MouseEmulationSettings.Slowness;
            ZoomMagnifierSize = wincon.MouseEmulationSettings.MagnifierSize;
            ZoomFactor = wincon.MouseEmulationSettings.ZoomFactor;
            AutoStart = wincon.AutoStart;
            AutoSwitchToLeftClickAfterRightClick = wincon.MouseEmulationSettings.AutoSwitchToLeftClickAfterRightClick;
            DisableScrolling = wincon.DisableScrolling;
            UseCustomCursors = wincon.MouseEmulationSettings.UseCustomCursors;
            WindowsControlMode = wincon.WindowsControlMode;
            HideMenu = wincon.MouseEmulationSettings.HideMenu;

            // Each setter above marked the panel dirty, so the flag is cleared here to show that
            // the loaded state matches the profile.
            HasUnappliedChanges = false;
        }

        public override void Apply()
        {

            var wincon = MainViewModel.CurrentUserProfile.Profile.WindowsControlSettings;

            // The comparison decides whether the profile's IsModified flag gets raised. Unchanged
            // settings leave the profile clean even if the user edited a value and then set it
            // back.
            if (Slowness != wincon.MouseEmulationSettings.Slowness
                || ZoomMagnifierSize != wincon.MouseEmulationSettings.MagnifierSize
                || ZoomFactor != wincon.MouseEmulationSettings.ZoomFactor
                || AutoStart != wincon.AutoStart
                || AutoSwitchToLeftClickAfterRightClick != wincon.MouseEmulationSettings.AutoSwitchToLeftClickAfterRightClick
                || DisableScrolling != wincon.DisableScrolling
                || UseCustomCursors != wincon.MouseEmulationSettings.UseCustomCursors
                || HideMenu != wincon.MouseEmulationSettings.HideMenu
                || WindowsControlMode != wincon.WindowsControlMode)
            {
                wincon.MouseEmulationSettings.Slowness = Slowness;
                wincon.MouseEmulationSettings.MagnifierSize = ZoomMagnifierSize;
                wincon.MouseEmulationSettings.ZoomFactor = ZoomFactor;
                wincon.AutoStart = AutoStart;
                wincon.MouseEmulationSettings.AutoSwitchToLeftClickAfterRightClick = AutoSwitchToLeftClickAfterRightClick;
                wincon.DisableScrolling = DisableScrolling;
                wincon.MouseEmulationSettings.UseCustomCursors = UseCustomCursors;
                wincon.WindowsControlMode = WindowsControlMode;
                wincon.MouseEmulationSettings.HideMenu = HideMenu;
                MainViewModel.CurrentUserProfile.IsModified = true;
            }
            // The flag is cleared whether or not anything was written, because the view model now
            // matches the profile either way.
            HasUnappliedChanges = false;
        }

        public override void Revert()
        {
        }

        /// <summary>
        /// The label formats come from resources that depend on the culture, so the three labels
        /// are raised again before the base handler runs.
        /// </summary>
        public override void OnCurrentCultureChanged()
        {
            OnPropertyChanged("SpeedLabel");
            OnPropertyChanged("ZoomMagnifierSizeLabel");
            OnPropertyChanged("ZoomFactorLabel");
            base.OnCurrentCultureChanged();
        }

        #endregion
    }
}
