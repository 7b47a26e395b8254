/*
 * Backs the calibration settings view by holding editable stimulus, pattern, area and tracked-eye
 * settings and driving a left-eye and a right-eye result plot. Settings move from the current user
 * profile into this view model through Load, are edited through change-notifying properties that
 * set HasUnappliedChanges, and are written back by Apply, which marks the profile modified only
 * when something differs. Calibrate and Recalibrate build CalibrationSettings from the current
 * values and pass them to the Calibration service. Events from Calibration, EyeTracker, the main
 * view model and both plots refresh the plots and the enabled state of the point buttons, and a
 * suppression flag keeps the two plots' selections mirrored without feedback loops. Dispose
 * removes every handler the constructor adds.
 */
namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Tobii.QuavaRia.Client;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Platform;
    using Tobii.QuavaRia.EyeControlOptions.Presentation.Controls;
    using Tobii.QuavaRia.EyeControlOptions.Presentation.Panels;
    using Tobii.QuavaRia.EyeControlOptions.Utilities;
    using Point = System.Windows.Point;
    using TrackedEye = Tobii.QuavaRia.Client.TrackedEye;

    /// <summary>Handles the view model for the Calibration settings view. </summary>
    public partial class CalibSettingsViewModel : ViewModelBase, IDisposable
    {
        /// <summary>The <c>MainWindowViewModel</c> instance connected to this instance.</summary>
        private readonly MainWindowViewModel _mainViewModel;

        /// <summary>
        /// Plot view models for the left and right eye; both receive the same calibration result,
        /// and their point selections are kept identical by OnPlotSelectionChanged.
        /// </summary>
        private readonly CalibResultViewModel _left;
        private readonly CalibResultViewModel _right;

        /// <summary>
        /// Defaults used until Load copies the profile values over them.
        /// </summary>
        private CalibrationStimulusType _stimuliType = CalibrationStimulusType.Dot;
        private CalibrationStimulusSize _stimuliSize = CalibrationStimulusSize.Medium;
        private CalibrationStimulusSpeed _stimuliSpeed = CalibrationStimulusSpeed.Medium;
        private bool _useManualStepping;
        private Color _stimuliColor = Colors.Black;
        private CalibrationSoundFeedback _soundFeedback;
        private Color _calibBackgroundColor = Colors.White; 
        /// <summary>
        /// Rect.Empty has infinite edges, so the CalibArea setter would reject it; this initial
        /// value can only be replaced through the property, never set back.
        /// </summary>
        private Rect _calibArea = Rect.Empty;
        private CalibrationPattern _pattern = CalibrationPattern.Nine;
        /// <summary>
        /// Stays null until NumberOfCalibPointsOptions is assigned; the NumberOfCalibPoints getter
        /// reads it whenever the stored pattern is Two.
        /// </summary>
        private CalibrationPattern[] _patternOptions;
        /// <summary>
        /// Mirrors the selection state of whichever plot last raised HasSelection; read by the
        /// enabled flags of the improve and remove buttons.
        /// </summary>
        private bool _hasSelectedCalibrationPoints;
        private bool _hasOneSelectedCalibrationPoint;
        /// <summary>
        /// Copied from the main view model's IsConnected in OnMainViewPropertyChanged; false until
        /// that property first changes.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Image and video paths are stored separately, so switching StimuliType between Image and
        /// Video keeps each type's chosen files.
        /// </summary>
        private string _primaryImageSimulusPath = string.Empty;
        private string _secondaryImageSimulusPath = string.Empty;
        private string _primaryVideoSimulusPath = string.Empty; 
        private string _secondaryVideoSimulusPath = string.Empty;
        /// <summary>
        /// Passed into CalibrationSettings by Calibrate and Recalibrate and stored in the profile
        /// by Apply.
        /// </summary>
        private bool _animateStimuli = true;
        private TrackedEye _activeEye;
        private bool _useUserPositioningGuide;
            
        /// <summary>Initializes a new instance of the <see cref="CalibSettingsViewModel"/> class.</summary>
        /// <param name="mainViewModel">The parent view model.</param>
        /// <param name="platformInfo">The platform info.</param>
        internal CalibSettingsViewModel(MainWindowViewModel mainViewModel, PlatformInfo platformInfo)
        {
            _mainViewModel = mainViewModel;
            // Removed again in Dispose; without that, the main view model would keep this instance
            // alive and keep calling it.
            _mainViewModel.PropertyChanged += this.OnMainViewPropertyChanged;

            // Each plot presents one eye; both share the same property and selection handlers,
            // which tell them apart by sender.
            _left = new CalibResultViewModel(platformInfo)
                        {
                            PresentedEyes = Eye.Left,
                            AllowMouseInteraction = true
                        };

            // HasSelection changes feed the button flags; SelectionChanged drives the mirroring to
            // the other plot.
            _left.PropertyChanged += this.OnPlotPropertyChanged;
            _left.SelectionChanged += this.OnPlotSelectionChanged;

            _right = new CalibResultViewModel(platformInfo)
                         {
                             PresentedEyes = Eye.Right, 
                             AllowMouseInteraction = true
                         };

            _right.PropertyChanged += this.OnPlotPropertyChanged;
            _right.SelectionChanged += this.OnPlotSelectionChanged;

            // These events keep a reference to this instance until Dispose removes the handlers.
            Calibration.Finished += this.Calibration_Finished;
            Calibration.Changed += this.CalibrationChanged;
            EyeTracker.ConnectionStateChanged += this.EyeTrackerConnectionStateChanged;

            // The command takes the SlidePanel to show as its parameter.
            ShowSettingsSlidePanel = new DelegateCommand<SlidePanel, SlidePanel>(slidePanel => slidePanel.Show());

            // Runs before RefreshCalibration, the same order used when the tracker reconnects.
            this.SetCalibrationPointOptions();
            // Fills both plots with the current result, or an empty result when no tracker is
            // connected.
            this.RefreshCalibration();
        }

        /// <summary>
        /// Gets or sets the calibration settings panel
        /// </summary>
        public CalibrationSettingsPanel CalibrationSettingsPanel
        {
            // Plain auto-property; assigning it raises no change notification.
            get; set;
        }

        /// <summary>
        /// Gets the command for showing a panel.
        /// </summary>
        public ICommand ShowSettingsSlidePanel { get; private set; }

        /// <summary>Releases unmanaged resources when overridden in a derived class.</summary>
        /// <param name="disposing">If true, dispose managed resources as well.</param>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Valid IDisposable pattern")]
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is not consulted; every handler added in the constructor is
            // removed here in the same grouping.
            _mainViewModel.PropertyChanged -= this.OnMainViewPropertyChanged;

            _left.PropertyChanged -= this.OnPlotPropertyChanged;
            _left.SelectionChanged -= this.OnPlotSelectionChanged;

            _right.PropertyChanged -= this.OnPlotPropertyChanged;
            _right.SelectionChanged -= this.OnPlotSelectionChanged;

            Calibration.Finished -= this.Calibration_Finished;
            Calibration.Changed -= this.CalibrationChanged;
            EyeTracker.ConnectionStateChanged -= this.EyeTrackerConnectionStateChanged;
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the calibration view model is 
        /// reclaimed by garbage collection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Valid IDisposable pattern")]
        public void Dispose()
        {
            // Calls the virtual overload so a derived class can extend cleanup; suppressing
            // finalization then skips any finalizer for this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>The <c>MainWindowViewModel</c> instance connected to this instance.</summary>
        public MainWindowViewModel MainViewModel
        {
            get
            {
                return _mainViewModel;
            }
        }

        /// <summary>Gets the view model responsible for presenting the Left calibration result plot.</summary>
        public CalibResultViewModel Left
        {
            get
            {
                return _left;
            }
        }

        /// <summary>Gets the view model responsible for presenting the Right calibration result plot.</summary>
        public CalibResultViewModel Right
        {
            get
            {
                return _right;
            }
        }

        /// <summary>Gets a value indicating whether or not the settings has been modified and not applied.</summary>
        public override bool HasUnappliedChanges { get; protected set; }
         
        /// <summary>Starts a new calibration procedure</summary>
        /// <param name="useServerCalibrationGui">if <c>true</c> the calibration procedure is started in the tracker service.</param>
        public void Calibrate(bool useServerCalibrationGui)
        {
            // Both dialogs follow useServerCalibrationGui, so a client-driven calibration shows
            // neither the service's result nor its error dialog.
            CalibrationSettings settings = new CalibrationSettings
               {
                   ShowResultDialog = useServerCalibrationGui,
                   ShowErrorDialog = useServerCalibrationGui,
                   StimulusType = this.StimuliType,
                   StimulusSize = this.StimuliSize,
                   StimulusSpeed = this.StimuliSpeed,
                   StimulusColor = this.StimuliColor,
                   BackgroundColor = this.CalibBackgroundColor,
                   CalibrationArea = this.CalibArea,
                   UseManualStepping = this.UseManualStepping,
                   SoundFeedback = this.SoundFeedback,
                   Pattern = this.NumberOfCalibPoints,
                   PrimaryStimulusPath = this.PrimaryStimulusPath,
                   SecondaryStimulusPath = this.SecondaryStimulusPath,
                   AnimateStimuli = this.AnimateStimuli,
                   UseUserPositioningGuide = this.UseUserPositioningGuide
               };

            // The calibration starts only if the application accepts the stimulus settings;
            // otherwise the call returns without starting anything.
            if (((App)Application.Current).VerifyCalibrationStimuli(settings))
            {
                Calibration.Calibrate(settings);
            }
        }

        /// <summary>Recalibrates selected points using current settings.</summary>
        public void Recalibrate()
        {
            // Unlike Calibrate, no CalibrationArea or Pattern is set, and dialogs are always off,
            // since only already selected points are redone.
            var settings = new CalibrationSettings
                               {
                                   ShowResultDialog = false,
                                   ShowErrorDialog = false,
                                   StimulusType = StimuliType,
                                   StimulusSize = StimuliSize,
                                   StimulusSpeed = StimuliSpeed,
                                   StimulusColor = StimuliColor,
                                   BackgroundColor = CalibBackgroundColor,
                                   UseManualStepping = UseManualStepping,
                                   SoundFeedback = SoundFeedback,
                                   PrimaryStimulusPath = this.PrimaryStimulusPath,
                                   SecondaryStimulusPath = this.SecondaryStimulusPath,
                                   AnimateStimuli = this.AnimateStimuli,
                                   UseUserPositioningGuide = this.UseUserPositioningGuide 
                               };
            
            // Only the left plot's selection is passed; the right plot holds the same points
            // because selections are mirrored between the two.
            Calibration.RecalibrateWithSettings(settings, _left.SelectedNormalizedPoints);
        }

        /// <summary>Remove selected points.</summary>
        public void RemovePoints()
        {
            // Failure is reported asynchronously through Calibration.Finished with the
            // PointRemovalFailed outcome, handled in Calibration_Finished.
            Calibration.RemovePoints(_left.SelectedNormalizedPoints);
        }

        /// <summary>Loads the calibration settings from the current user profile.</summary>
        public override void Load()
        {
            // Every setter below flags HasUnappliedChanges when the value differs, so the flag is
            // cleared at the end.
            CalibrationSettings prefs = _mainViewModel.CurrentUserProfile.Profile.CalibrationSettings;
            // StimuliType is set before the paths, since the public path setters further down
            // choose their target by the current StimuliType.
            StimuliType = prefs.StimulusType;
            StimuliSize = prefs.StimulusSize;
            StimuliSpeed = prefs.StimulusSpeed;
            StimuliColor = prefs.StimulusColor;
            CalibBackgroundColor = prefs.BackgroundColor;
            CalibArea = prefs.CalibrationArea;
            UseManualStepping = prefs.UseManualStepping;
            SoundFeedback = prefs.SoundFeedback;
            NumberOfCalibPoints = prefs.Pattern;
            // The private path properties raise no PropertyChanged; the public wrappers below
            // notify the view.
            PrimaryImageStimulusPath = prefs.PrimaryImageStimulusPath;
            SecondaryImageStimulusPath = prefs.SecondaryImageStimulusPath;
            PrimaryVideoStimulusPath = prefs.PrimaryVideoStimulusPath;
            SecondaryVideoStimulusPath = prefs.SecondaryVideoStimulusPath;
            AnimateStimuli = prefs.AnimateStimuli;
            UseUserPositioningGuide = prefs.UseUserPositioningGuide;

            // Uses the private setter, which updates the eye options without marking changes
            // unapplied.
            this.ActiveEye = _mainViewModel.CurrentUserProfile.Profile.TrackedEye;

            // Reassigns the public path through its setter, which rechecks the file; a stored path
            // whose file no longer exists becomes empty. For Dot, the setter stores nothing and
            // only raises notifications.
            switch (StimuliType)
            {
                case CalibrationStimulusType.Image:
                    this.PrimaryStimulusPath = PrimaryImageStimulusPath;
                    this.SecondaryStimulusPath = SecondaryImageStimulusPath;
                    break;
                case CalibrationStimulusType.Video:
                    this.PrimaryStimulusPath = PrimaryVideoStimulusPath;
                    this.SecondaryStimulusPath = SecondaryVideoStimulusPath;
                    break;
                default:
                    this.PrimaryStimulusPath = string.Empty;
                    this.SecondaryStimulusPath = string.Empty;
                    break;
            }

            // Cleared last, because the assignments above set it whenever a value differed from
            // the defaults or the previous profile.
            this.HasUnappliedChanges = false;
        }

        /// <summary>Stores the calibration settings in the current user profile.</summary>
        public override void Apply()
        {
            // Writes happen only if at least one value differs, so applying unchanged settings
            // leaves IsModified untouched.
            CalibrationSettings prefs = _mainViewModel.CurrentUserProfile.Profile.CalibrationSettings;

            // NumberOfCalibPoints is compared through its getter: with a stored Two that is not
            // among the options, Five is what gets compared and written.
            if (prefs.StimulusType != StimuliType ||
                prefs.StimulusSize != StimuliSize ||
                prefs.StimulusSpeed != StimuliSpeed ||
                prefs.StimulusColor != StimuliColor ||
                prefs.BackgroundColor != CalibBackgroundColor ||
                prefs.CalibrationArea != CalibArea ||
                prefs.UseManualStepping != UseManualStepping ||
                prefs.SoundFeedback != SoundFeedback ||
                prefs.Pattern != NumberOfCalibPoints ||
                prefs.PrimaryImageStimulusPath != PrimaryImageStimulusPath ||
                prefs.SecondaryImageStimulusPath != SecondaryImageStimulusPath ||
                prefs.PrimaryVideoStimulusPath != PrimaryVideoStimulusPath ||
                prefs.SecondaryVideoStimulusPath != SecondaryVideoStimulusPath ||
                prefs.AnimateStimuli != AnimateStimuli ||
                prefs.UseUserPositioningGuide != UseUserPositioningGuide)
            {
                prefs.StimulusType = StimuliType;
                prefs.StimulusSize = StimuliSize;
                prefs.StimulusSpeed = StimuliSpeed;
                prefs.StimulusColor = StimuliColor;
                prefs.BackgroundColor = CalibBackgroundColor;
                prefs.CalibrationArea = CalibArea;
                prefs.UseManualStepping = UseManualStepping;
                prefs.SoundFeedback = SoundFeedback;
                prefs.Pattern = NumberOfCalibPoints;
                prefs.PrimaryImageStimulusPath = PrimaryImageStimulusPath;
                prefs.SecondaryImageStimulusPath = SecondaryImageStimulusPath;
                prefs.PrimaryVideoStimulusPath = PrimaryVideoStimulusPath;
                prefs.SecondaryVideoStimulusPath = SecondaryVideoStimulusPath;
                prefs.AnimateStimuli = AnimateStimuli;
                prefs.UseUserPositioningGuide = UseUserPositioningGuide;
                // Marks the profile so the owner of CurrentUserProfile knows it needs saving.
                _mainViewModel.CurrentUserProfile.IsModified = true;
            }

            // The tracked eye is checked separately from the calibration settings, as it lives on
            // the profile itself.
            if (_mainViewModel.CurrentUserProfile.Profile.TrackedEye != _activeEye)
            {
                _mainViewModel.CurrentUserProfile.Profile.TrackedEye = _activeEye;
                _mainViewModel.CurrentUserProfile.IsModified = true;
            }

            // Cleared even when nothing was written, because the edited values now match the
            // profile.
            this.HasUnappliedChanges = false;
        }

        /// <summary>Reverts the settings; nothing is done here.</summary>
        public override void Revert()
        {                
        }
         
        /// <summary>
        /// Called when the culture changes
        /// </summary>
        public override void OnCurrentCultureChanged()
        {
            // Raises change notifications for the eye, pattern, sound and stimulus properties so
            // bindings re-read them after a culture change and can redraw any culture-dependent
            // display.
            this.OnPropertyChanged("UseLeftEye");
            this.OnPropertyChanged("CanSelectUseLeftEye");
            this.OnPropertyChanged("UseRightEye");
            this.OnPropertyChanged("CanSelectUseRightEye");
            this.OnPropertyChanged("NumberOfCalibPoints");
            this.OnPropertyChanged("SoundFeedback");
            this.OnPropertyChanged("StimuliType");
            this.OnPropertyChanged("StimuliSize");
            this.OnPropertyChanged("StimuliSpeed");
            base.OnCurrentCultureChanged();
        }

        /// <summary>
        /// Gets or sets a value indicating whether any calibration points are selected.
        /// </summary>
        public bool HasSelectedCalibrationPoints
        {
            get
            {
                return _hasSelectedCalibrationPoints;
            }

            set
            {
                // The setter raises no notification for itself, only for the button flag that
                // depends on it.
                _hasSelectedCalibrationPoints = value;
                OnPropertyChanged("CalibrationImprovePointsIsEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "improve points" button should be enabled.
        /// </summary>
        public bool CalibrationImprovePointsIsEnabled
        {
            get
            {
                // Conditions short-circuit left to right, so DeviceInformation is only read once
                // the tracker is connected. Modification must also be allowed for the device
                // serial number, its firmware and the firmware the current calibration was made
                // with.
                return this.HasSelectedCalibrationPoints && 
                    this.HasCalibration() && 
                    EyeTracker.IsConnected &&
                    EyeTrackerInfoHelper.IsCalibrationModificationAllowed(
                        EyeTracker.DeviceInformation.SerialNumber, 
                        EyeTracker.DeviceInformation.FirmwareVersion, 
                        Calibration.CurrentCalibrationFirmwareVersion);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "remove point" button should be enabled.
        /// </summary>
        public bool CalibrationRemovePointsIsEnabled
        {
            get 
            {
                // Removal needs exactly one selected point but, unlike improving, does not check
                // HasCalibration.
                return this.HasOneSelectedCalibrationPoint && 
                    EyeTracker.IsConnected &&
                    EyeTrackerInfoHelper.IsCalibrationModificationAllowed(
                        EyeTracker.DeviceInformation.SerialNumber,
                        EyeTracker.DeviceInformation.FirmwareVersion,
                        Calibration.CurrentCalibrationFirmwareVersion);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the eye tracker is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this._isConnected;
            }

            private set
            {
                // Raises even when the value is unchanged.
                this._isConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether exactly one calibration point is selected.
        /// </summary>
        private bool HasOneSelectedCalibrationPoint
        {
            get
            {
                return _hasOneSelectedCalibrationPoint;
            }

            set
            {
                _hasOneSelectedCalibrationPoint = value;
                OnPropertyChanged("CalibrationRemovePointsIsEnabled");
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance should suppress property changed tracking.
        /// </summary>
        private bool SuppressPropertyChangedTracking { get; set; }

        /// <summary>
        /// Handles the property changed event of the main view model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void OnMainViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                // Other property names from the main view model are ignored.
                this.IsConnected = _mainViewModel.IsConnected;
            }
        }

        /// <summary>Sets the active eye.</summary>
        private TrackedEye ActiveEye
        {
            set
            {
                // Raises both eye options because each getter compares against the same field.
                _activeEye = value;
                OnPropertyChanged("UseLeftEyeOnly");
                OnPropertyChanged("UseRightEyeOnly");
            }
        }

        /// <summary>Gets or sets a value indicating whether only the left eye is used for tracking or not.</summary>
        public bool UseLeftEyeOnly
        {
            get
            {
                return _activeEye == TrackedEye.Left;
            }

            set
            {
                // Setting true when Left is already active does nothing. Any other call writes the
                // field: true selects Left, false selects Both. Example: active Right,
                // UseLeftEyeOnly set to false, result Both.
                if (!(_activeEye == TrackedEye.Left && value))
                {
                    // Marked unapplied even if the field ends with the value it had, such as false
                    // while already Both.
                    _activeEye = value ? TrackedEye.Left : TrackedEye.Both;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("UseLeftEyeOnly");
                    OnPropertyChanged("UseRightEyeOnly");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether only the right eye is used for tracking or not.</summary>
        public bool UseRightEyeOnly
        {
            get
            {
                return _activeEye == TrackedEye.Right;
            }

            set
            {
                // Same rule as UseLeftEyeOnly: true selects Right, false selects Both, and setting
                // true while already Right is ignored.
                if (!(_activeEye == TrackedEye.Right && value))
                {
                    _activeEye = value ? TrackedEye.Right : TrackedEye.Both;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("UseLeftEyeOnly");
                    OnPropertyChanged("UseRightEyeOnly");
                }
            }
        }

        /// <summary>Gets or sets stimuli type.</summary>
        public CalibrationStimulusType StimuliType
        {
            get
            {
                return _stimuliType;
            }

            set
            {
                // Equal values return early, so neither the unapplied flag nor the notifications
                // fire.
                if (value != _stimuliType)
                {
                    _stimuliType = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("StimuliType");
                    // The path and CanSelect getters all depend on StimuliType, so they are
                    // re-raised here; switching from Image to Video makes PrimaryStimulusPath show
                    // the stored video path.
                    OnPropertyChanged("PrimaryStimulusPath");
                    OnPropertyChanged("SecondaryStimulusPath");
                    OnPropertyChanged("CanSelectStimulusColor");
                    OnPropertyChanged("CanSelectPrimaryStimuli");
                    OnPropertyChanged("CanSelectSecondaryStimuli");
                }
            }
        }

        /// <summary>Gets or sets stimuli size.</summary>
        public CalibrationStimulusSize StimuliSize
        {
            get
            {
                return _stimuliSize;
            }

            set
            {
                if (value != _stimuliSize)
                {
                    _stimuliSize = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("StimuliSize");
                }
            }
        }

        /// <summary>Gets or sets stimuli speed.</summary>
        public CalibrationStimulusSpeed StimuliSpeed
        {
            get
            {
                return _stimuliSpeed;
            }

            set
            {
                if (value != _stimuliSpeed)
                {
                    _stimuliSpeed = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("StimuliSpeed");
                }
            }
        }

        /// <summary>Gets or sets stimuli color.</summary>
        public Color StimuliColor
        {
            get
            {
                return _stimuliColor;
            }

            set
            {
                if (value != _stimuliColor)
                {
                    _stimuliColor = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("StimuliColor");
                }
            }
        }    

        /// <summary>Gets or sets the calibration background color.</summary>
        public Color CalibBackgroundColor
        {
            get
            {
                return _calibBackgroundColor;
            }

            set
            {
                if (value != _calibBackgroundColor)
                {
                    _calibBackgroundColor = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("CalibBackgroundColor");
                }
            }
        }

        /// <summary>Gets or sets calibration area.</summary>
        public Rect CalibArea
        {
            get
            {
                return _calibArea;
            }

            set
            {
                // Validation precedes the equality check, so an invalid rectangle throws even when
                // it equals the current value, and nothing is changed.
                if (IsInvalid(value.Left) || IsInvalid(value.Right) || IsInvalid(value.Top) || IsInvalid(value.Bottom))
                {
                    throw new ArgumentException("Invalid calibration area.");
                }

                // Rect equality compares position and size; an equal value neither marks changes
                // nor notifies.
                if (value != _calibArea)
                {
                    _calibArea = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("CalibArea");
                }
            }
        }

        /// <summary>Checks if the input parameter is invalid.</summary>
        /// <param name="p">The value to check.</param>
        /// <returns>True if the value is NaN, Infinity or negative.</returns>
        private static bool IsInvalid(double p)
        {
            // Example: -0.5 or positive infinity is invalid; 0 and 1920 are valid. No upper bound
            // is checked.
            return double.IsNaN(p) || double.IsInfinity(p) || p < 0;
        }

        /// <summary>Gets or sets a value indicating whether manual stepping shall be used.</summary>
        public bool UseManualStepping
        {
            get
            {
                return _useManualStepping;
            }

            set
            {
                if (value != _useManualStepping)
                {
                    _useManualStepping = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("UseManualStepping");
                }
            }
        }

        /// <summary>Gets or sets the value of the sound feedback property.</summary>
        public CalibrationSoundFeedback SoundFeedback
        {
            get
            {
                return _soundFeedback;
            }

            set
            {
                if (value != _soundFeedback)
                {
                    _soundFeedback = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("SoundFeedback");
                }
            }
        }

        /// <summary>Gets or sets the options for calibration patterns.</summary>
        public CalibrationPattern[] NumberOfCalibPointsOptions
        {
            get
            {
                return _patternOptions;
            }
            
            set
            {
                // Compares array references, so assigning a new array with the same contents still
                // notifies.
                if (value != _patternOptions)
                {
                    _patternOptions = value;
                    OnPropertyChanged("NumberOfCalibPointsOptions");
                    // The NumberOfCalibPoints getter depends on the options, so it is re-raised;
                    // this setter does not touch HasUnappliedChanges.
                    OnPropertyChanged("NumberOfCalibPoints");
                }
            }
        }
        
        /// <summary>Gets or sets the calibration pattern.</summary>
        public CalibrationPattern NumberOfCalibPoints
        {
            get
            {
                // Contains is LINQ on the options array. The stored field stays Two; only the
                // reported value changes.
                if (this._pattern == CalibrationPattern.Two)
                {
                    // Fall back to Five when Two is not among the available options.
                    if (!this.NumberOfCalibPointsOptions.Contains(CalibrationPattern.Two))
                    {
                        return CalibrationPattern.Five;
                    }
                }

                // Example: stored Nine returns Nine; stored Two with options lacking Two returns
                // Five, with options including Two returns Two.
                return this._pattern;
            }
            
            set
            {
                // Compares against the stored field, not the getter's possibly substituted Five.
                if (value != _pattern)
                {
                    _pattern = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("NumberOfCalibPoints");
                }
            }
        }

        
        /// <summary>
        /// Gets or sets the path of the primary calibration stimulus (either an image or a video).
        /// </summary> 
        public string PrimaryStimulusPath
        {
            get
            {
                // Returns the stored path for the current type only if it is non-empty and the
                // file exists at the time of the read; Dot, or a missing file, yields an empty
                // string.
                switch (this.StimuliType)
                {
                    case CalibrationStimulusType.Image:
                        if (PrimaryImageStimulusPath != string.Empty &&
                            System.IO.File.Exists(PrimaryImageStimulusPath))
                        {
                            return PrimaryImageStimulusPath;
                        }

                        break;
                    case CalibrationStimulusType.Video:
                        if (PrimaryVideoStimulusPath != string.Empty &&
                            System.IO.File.Exists(PrimaryVideoStimulusPath))
                        {
                            return PrimaryVideoStimulusPath;
                        }

                        break;
                    default:
                        break;
                }

                return string.Empty;
            }

            set
            {
                // A null, empty or nonexistent path is stored as empty, so the field for the
                // current type is cleared rather than left unchanged.
                string verifiedPath = string.Empty;
                
                if (!string.IsNullOrEmpty(value) && System.IO.File.Exists(value))
                {
                    verifiedPath = value;
                }

                // For Dot nothing is stored, yet the notifications below still fire.
                switch (this.StimuliType)
                {
                    case CalibrationStimulusType.Image:
                        PrimaryImageStimulusPath = verifiedPath;
                        break;
                    case CalibrationStimulusType.Video:
                        PrimaryVideoStimulusPath = verifiedPath;
                        break;
                    default:
                        break;
                }

                // CanSelectSecondaryStimuli depends on the primary path, so it is re-raised with
                // it.
                OnPropertyChanged("PrimaryStimulusPath");
                OnPropertyChanged("CanSelectSecondaryStimuli");
            }
        }

        /// <summary>
        /// Gets or sets the path of the secondary calibration stimulus (either an image or a video).
        /// </summary> 
        public string SecondaryStimulusPath
        {
            get
            {
                switch (this.StimuliType)
                {
                    case CalibrationStimulusType.Image:
                        if (SecondaryImageStimulusPath != string.Empty &&
                            System.IO.File.Exists(SecondaryImageStimulusPath))
                        {
                            return SecondaryImageStimulusPath;
                        }

                        break;
                    case CalibrationStimulusType.Video:
                        if (SecondaryVideoStimulusPath != string.Empty &&
                            System.IO.File.Exists(SecondaryVideoStimulusPath))
                        {
                            return SecondaryVideoStimulusPath;
                        }

                        break;
                    default:
                        break;
                }

                return string.Empty;
            }

            set
            {
                // Same rule as the primary setter: only an existing file is kept, anything else
                // clears the current type's secondary path.
                string verifiedPath = string.Empty;
                if (!string.IsNullOrEmpty(value) && System.IO.File.Exists(value))
                {
                    verifiedPath = value;
                }

                switch (this.StimuliType)
                {
                    case CalibrationStimulusType.Image:
                        SecondaryImageStimulusPath = verifiedPath;
                        break;
                    case CalibrationStimulusType.Video:
                        SecondaryVideoStimulusPath = verifiedPath;
                        break;
                    default:
                        break;
                }

                // No dependent flag is re-raised, as nothing here reads the secondary path.
                OnPropertyChanged("SecondaryStimulusPath");
            }
        }
         
        /// <summary>Gets or sets the path of primary stimulus image.</summary> 
        private string PrimaryImageStimulusPath
        {
            get
            {
                return _primaryImageSimulusPath;
            }

            set
            {
                // Plain string comparison; the private path properties raise no PropertyChanged,
                // and the public wrappers do that.
                if (_primaryImageSimulusPath != value)
                {
                    _primaryImageSimulusPath = value;
                    this.HasUnappliedChanges = true;
                }
            }
        }

        /// <summary>Gets or sets the path of secondary stimulus image.</summary>
        private string SecondaryImageStimulusPath
        {
            get
            {
                return _secondaryImageSimulusPath;
            }

            set
            {
                if (_secondaryImageSimulusPath != value)
                {
                    _secondaryImageSimulusPath = value;
                    this.HasUnappliedChanges = true;
                }
            }
        }

        /// <summary>Gets or sets the path of primary stimulus movie.</summary> 
        private string PrimaryVideoStimulusPath
        {
            get
            {
                return _primaryVideoSimulusPath;
            }

            set
            {
                if (_primaryVideoSimulusPath != value)
                {
                    _primaryVideoSimulusPath = value;
                    this.HasUnappliedChanges = true;
                }
            }
        }

        /// <summary>Gets or sets the path of secondary stimulus movie.</summary> 
        private string SecondaryVideoStimulusPath
        {
            get
            {
                return _secondaryVideoSimulusPath;
            }

            set
            {
                if (_secondaryVideoSimulusPath != value)
                {
                    _secondaryVideoSimulusPath = value;
                    HasUnappliedChanges = true;
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether calibration stimuli shall be animated.</summary>
        public bool AnimateStimuli
        {
            get
            {
                return _animateStimuli;
            }

            set
            {
                if (value != _animateStimuli)
                {
                    _animateStimuli = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("AnimateStimuli");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether positioning guide is shown during calibration.</summary>
        public bool UseUserPositioningGuide
        {
            get
            {
                return _useUserPositioningGuide;
            }

            set
            {
                if (value != _useUserPositioningGuide)
                {
                    _useUserPositioningGuide = value;
                    HasUnappliedChanges = true;
                    OnPropertyChanged("UseUserPositioningGuide");
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether or not it is possible to select the stimulus color
        /// </summary>
        public bool CanSelectStimulusColor
        {
            get
            {
                // Only the Dot stimulus uses a color; image and video stimuli use files instead.
                return StimuliType == CalibrationStimulusType.Dot;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not it is possible to select the primary stimulus image
        /// </summary>
        public bool CanSelectPrimaryStimuli
        {
            get
            {
                return StimuliType != CalibrationStimulusType.Dot;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not it is possible to select the secondary stimulus image
        /// </summary>
        public bool CanSelectSecondaryStimuli
        {
            get
            {
                // Secondary stimuli are offered only for Image, and only once a primary image file
                // exists; for Video this is always false.
                return CanSelectPrimaryStimuli && !string.IsNullOrEmpty(PrimaryStimulusPath)
                        && StimuliType == CalibrationStimulusType.Image;
            }
        }
        
        /// <summary>Retrieves the current calibration from the service and refreshes the UI.</summary>
        private void RefreshCalibration()
        {
            // When disconnected, CalibrationResult.Empty clears both plots instead of querying the
            // service.
            CalibrationResult result = EyeTracker.IsConnected ? Calibration.Current : CalibrationResult.Empty;
            // Both plots get the full result; each shows its own eye through the PresentedEyes set
            // in the constructor.
            _left.SetCalibResult(result);
            _right.SetCalibResult(result);
        }

        /// <summary>
        /// Event handler for calibration finished
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Calibration_Finished(object sender, CalibrationFinishedEventArgs e)
        {
            // Each handled outcome shows a modal box whose text and title come from application
            // resources looked up by key; a failed lookup or non-string resource throws here.
            switch (e.Outcome)
            {
                case CalibrationOperationOutcome.NotEnoughData:
                    {
                        // Not enough data and point removal failure use the Warning icon; missing
                        // stimuli and other errors use Hand.
                        string message = (string)Application.Current.FindResource("Notification_CalibrationNotEnoughData");
                        string caption = (string)Application.Current.FindResource("Calibration_Title"); 
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    break;
                case CalibrationOperationOutcome.StimuliMissing:
                    {
                        string message = (string)Application.Current.FindResource("Notification_CalibrationStimuliNotSelected");
                        string caption = (string)Application.Current.FindResource("Calibration_Title");
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    break;
                case CalibrationOperationOutcome.PointRemovalFailed:
                    {
                        string message = (string)Application.Current.FindResource("Common_UnableToRemoveCalibrationPoints");
                        string caption = (string)Application.Current.FindResource("Calibration_Title");
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    break;
                case CalibrationOperationOutcome.OtherError:
                    {
                        string message = (string)Application.Current.FindResource("Notification_InternalError");
                        string caption = (string)Application.Current.FindResource("Calibration_Title");
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    break;
                    
                // Any other outcome shows nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Event handler for calibration change
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void CalibrationChanged(object sender, CalibrationChangedEventArgs e)
        {
            // Updating the plots first lets HasCalibration reflect the new result before the
            // button flags are re-read.
            _left.SetCalibResult(e.CalibrationResult);
            _right.SetCalibResult(e.CalibrationResult);

            // Both flags depend on the calibration, connection and firmware state, so they are
            // re-evaluated after every change.
            this.OnPropertyChanged("CalibrationImprovePointsIsEnabled");
            this.OnPropertyChanged("CalibrationRemovePointsIsEnabled");
        }

        /// <summary>Determines whether or not there is a calibration result available for either eye.</summary>
        /// <returns><c>true</c> if there is a result.</returns>
        private bool HasCalibration()
        {
            return _left.HasCalibResult() || _right.HasCalibResult();
        }

        /// <summary>Event handler for a change in the server connection.</summary>
        /// <param name="sender">ISource of the event.</param>
        /// <param name="e">Event arguments with the new server.</param>
        private void EyeTrackerConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // On disconnect the plots are not cleared here; only the button flags below are
            // refreshed.
            if (e.IsConnectedToEyeTracker)
            {
                // Point options and plots are loaded only once the calibration client is
                // initialized; otherwise they wait for a later connection event.
                if (Client.Calibration.IsInitialized)
                {
                    SetCalibrationPointOptions();
                    RefreshCalibration();
                }
            }

            // Raised on both connect and disconnect, so the buttons turn off when the tracker goes
            // away.
            this.OnPropertyChanged("CalibrationImprovePointsIsEnabled");
            this.OnPropertyChanged("CalibrationRemovePointsIsEnabled");
        }

        /// <summary>
        /// Event handler when a calibration plot change a property.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPlotPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasSelection changes matter; all other plot properties are ignored.
            if (e.PropertyName == "HasSelection")
            {
                // Any sender that is not a CalibResultViewModel is skipped.
                var plot = sender as CalibResultViewModel;
                if (plot == null)
                {
                    return;
                }
                
                // The previous flag value is saved and restored, so nested calls keep the outer
                // caller's suppression intact.
                var suppress = this.SuppressPropertyChangedTracking;
                this.SuppressPropertyChangedTracking = true;
                this.HasSelectedCalibrationPoints = plot.HasSelection;
                // Counts view points of the plot that raised the event; example: two selected
                // points give true for improve and false for remove.
                this.HasOneSelectedCalibrationPoint = plot.SelectedViewPoints.Count == 1;
                // Restored without try/finally, so an exception in the setters above would leave
                // suppression on.
                this.SuppressPropertyChangedTracking = suppress;
            }
        }

        /// <summary>
        /// Event handler when a calibration plot change selection.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPlotSelectionChanged(object sender, CalibResultSelectionEventArgs e)
        {
            // A selection change caused by the mirroring below, or by the HasSelection handler, is
            // ignored here; without this, the two plots would keep copying to each other.
            if (this.SuppressPropertyChangedTracking)
            {
                return;
            }

            // Saved and restored in finally, so suppression ends even if SetSelection throws.
            var suppress = this.SuppressPropertyChangedTracking;
            try
            {
                this.SuppressPropertyChangedTracking = true;
                // The selection of whichever plot changed is copied to the other; any sender other
                // than the left plot is treated as the right one.
                if (sender == _left)
                {
                    _right.SetSelection(e.PointIndexes);
                }
                else
                {
                    _left.SetSelection(e.PointIndexes);
                }
            }
            finally
            {
                // Restores the saved value, which is always false here because suppressed calls
                // return earlier.
                this.SuppressPropertyChangedTracking = suppress;
            }
        }
    }
}
