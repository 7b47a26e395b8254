using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;

namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// All possible settings relevant for file transport or profiles are constructed here
    /// with a case-sensitive name, type and default value.
    /// </summary>
    public static class GazeSelectionSettings
    {
        #region Pre-defined values

        /// <summary>
        /// Hidden settings are left out of the stored values at startup and so out of
        /// AllStoredSettings until they are changed.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<int> TaskbarWidth = new Setting<int>(100);

        [HiddenSetting]
        public static readonly Setting<int> TaskbarButtonDesktopAreaMargin = new Setting<int>(30);

        [HiddenSetting]
        public static readonly Setting<int> TaskbarButtonOffScreenInflation = new Setting<int>(50);

        /// <summary>
        /// Gap kept between the overlay areas' hit-test regions and the taskbar, as the overlay
        /// views keep between its visible areas and the taskbar.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<int> InvisibleOverlayFromTaskbarMargin = new Setting<int>(6);

        [HiddenSetting]
        public static readonly Setting<int> TaskbarButtonSecondaryTimeout = new Setting<int>(800);

        [HiddenSetting]
        public static readonly Setting<int> TaskbarButtonReselectTimeout = new Setting<int>(800);

        [HiddenSetting]
        public static readonly Setting<int> TaskbarButtonAdditionalTaskTimeout = new Setting<int>(1000);

        [HiddenSetting]
        public static readonly Setting<bool> MaximizeExpandableTasks = new Setting<bool>(false);

        [HiddenSetting]
        public static readonly Setting<bool> SecondarySelectionEnabled = new Setting<bool>(true);

        [HiddenSetting]
        public static readonly Setting<bool> TertiarySelectionEnabled = new Setting<bool>(true);

        #endregion

        #region FixedSizeSettings

        /// <summary>
        /// Fields in this class become setting names through SettingsStore, so renaming a field
        /// changes its name in saved settings files.
        /// </summary>
        public static readonly Setting<ActivationMethod> ActivationMethod = new Setting<ActivationMethod>(Settings.ActivationMethod.Fixation);

        public static readonly Setting<int> InteractionDwellTime = new Setting<int>(1000);

        public static readonly Setting<bool> BypassZoom = new Setting<bool>(false);

        [HiddenSetting]
        public static readonly Setting<int> CoordinateStarvationTriggerTimeout = new Setting<int>(1000);

        public static readonly Setting<bool> KeyboardSwitchTriggerEnabled = new Setting<bool>(true);

        /// <summary>
        /// Stored as the key's name string, since the store accepts string as an immutable type.
        /// </summary>
        public static readonly Setting<string> KeyboardSwitchTriggerKey = new Setting<string>(Key.F12.ToString());

        /// <summary>
        /// Controls if a keyboard shortcut can be used to trigger the calibration toolbar.
        /// </summary>
        public static readonly Setting<bool> EnableCalibrationKeyboardShortcut = new Setting<bool>(false);

        /// <summary>
        /// Controls if a shortcut can be used to change the docking side of the taskbar 
        /// </summary>
        public static readonly Setting<bool> EnableDockSideSwitchingShortcut = new Setting<bool>(false);
        
        /// <summary>
        /// Controls if a shortcut can be used to change the visibility of the interaction panel and the toolbars
        /// </summary>
        public static readonly Setting<bool> EnableVisibilityShortcut = new Setting<bool>(false);

        /// <summary>
        /// Turns off pausing gaze interaction while the physical keyboard is being typed on.
        /// </summary>
        public static readonly Setting<bool> DisablePhysicalKeyboardTypingController = new Setting<bool>(false);

        [HiddenSetting]
        public static readonly Setting<int> NumberOfCoordinateAveragePoints = new Setting<int>(3);

        [HiddenSetting]
        public static readonly Setting<int> WeightOfLastCoordinate = new Setting<int>(6);

        [HiddenSetting]
        public static readonly Setting<int> WeightOfPreviousCoordinate = new Setting<int>(4);
        #endregion

        #region VaryingSizeSettings

        /// <summary>
        /// Controls the smoothness of continuous panning. This controls how old gaze coordinates
        /// are used compared to new coordinates.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<double> ContinuousPanningSmoothnessInMilliseconds = new Setting<double>(170);

        /// <summary>
        /// Default velocity for zooming a 800x600 zoom window to a 100% zoom using a continuous scaling strategy.
        /// The zoom velocity in percent change/s can be calculated with ln(100/33)/{velocity} ~ 0.28/{velocity}
        /// </summary>
        public static readonly Setting<double> StandardScalingVelocity = new Setting<double>(5d);

        public static readonly Setting<double> HighPrecisionScalingVelocity = new Setting<double>(4d);

        public static readonly Setting<int> SwitchToZoomOnLowestPrecisionTimeoutInMilliseconds = new Setting<int>(100);

        public static readonly Setting<int> StandardZoomDurationInMilliseconds = new Setting<int>(1400);

        public static readonly Setting<int> HighPrecisionZoomDurationInMilliseconds = new Setting<int>(2100);

        [HiddenSetting]
        public static readonly Setting<int> ScreenshotMarginX = new Setting<int>(30);

        [HiddenSetting]
        public static readonly Setting<int> ScreenshotMarginY = new Setting<int>(30);

        [HiddenSetting]
        public static readonly Setting<int> StarvationTriggerTimeout = new Setting<int>(250);

        [HiddenSetting]
        public static readonly Setting<int> ZoomBoundsMargin = new Setting<int>(150);

        [HiddenSetting]
        public static readonly Setting<bool> UseMouseTracking = new Setting<bool>(false);

        [HiddenSetting]
        public static readonly Setting<bool> UseMagnifierGlassEffect = new Setting<bool>(false);

        [HiddenSetting]
        public static readonly Setting<int> ZoomAbortThreshold = new Setting<int>(100);

        [HiddenSetting]
        public static readonly Setting<int> ZoomWindowHeight = new Setting<int>(500);

        [HiddenSetting]
        public static readonly Setting<int> ZoomWindowWidth = new Setting<int>(500);

        [HiddenSetting]
        public static readonly Setting<int> MinimumMillisecondsForFixation = new Setting<int>(150);

        [HiddenSetting]
        public static readonly Setting<int> MaximumMillisecondsForAutomaticSwitchActivation = new Setting<int>(900);

        [HiddenSetting]
        public static readonly Setting<int> MaximumMillisecondsForZoomStrategyChange = new Setting<int>(100);

        [HiddenSetting]
        public static readonly Setting<int> MinimumMillisecondsForDwell = new Setting<int>(600);

        [HiddenSetting]
        public static readonly Setting<int> DefaultMillisecondsBetweenRefresh = new Setting<int>(30);

        [HiddenSetting]
        public static readonly Setting<int> MillisecondsToDisableTaskbarOnClick = new Setting<int>(1000);

        [HiddenSetting]
        public static readonly Setting<int> WeightOfStartPoint = new Setting<int>(4);

        [HiddenSetting]
        public static readonly Setting<int> ZoomCenterSnapMargin = new Setting<int>(50);

        /// <summary>
        /// We use gaze data starting after the calibration plot was removed for this amount of time.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<int> MillisecondsToIgnoreForOffsetCorrection = new Setting<int>(200);

        [HiddenSetting]
        public static readonly Setting<int> MinimumNumberOfDataPointsForOffsetCorrection = new Setting<int>(10);

        [HiddenSetting]
        public static readonly Setting<double> MinimumRSquareValueForOffsetCorrectionFunctionFitting = new Setting<double>(0.5);

        /// <summary>
        /// If zooming takes too long, this acceleration factor will be applied to align zoom and user gaze again,
        /// presumably because the gaze data was not as accurate as expected. The accelleration factor
        /// will affect the later parts of the zoom evaluation resulting in faster zoom till the zoom is finished.
        /// 
        /// Based on an exponential acceleration function.
        ///
        /// f(x) = c / (d^x) + 1
        /// c = {d - 1 | d > 1}
        /// ex. For a value of 1.2 at 1500 ms and 2 at 2100 ms the {c = 1.2} and {d = 1.841667281} will give the
        /// wanted values.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<double> ScalingAccelerationConstant = new Setting<double>(1.2);

        [HiddenSetting]
        public static readonly Setting<double> ScalingAccelerationExponent = new Setting<double>(2d);

        /// <summary>
        /// The default amount of time given for the user to react.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<int> UserReactionTimeoutInMilliseconds = new Setting<int>(300);
        [HiddenSetting]
        public static readonly Setting<int> TimeToEvaluationInMilliseconds = new Setting<int>(500);

        [HiddenSetting]
        public static readonly Setting<double> OutOfBoundsMarginFactor = new Setting<double>(0.1);

        [HiddenSetting]
        public static readonly Setting<double> OvershootingFraction = new Setting<double>(1d);

        [HiddenSetting]
        public static readonly Setting<int> FeedbackOverlaySizeInPixels = new Setting<int>(35);

        [HiddenSetting]
        public static readonly Setting<double> CornerZoomTimeMultiplier = new Setting<double>(1.3);

        [HiddenSetting]
        public static readonly Setting<double> SnapToSmoothSnapMultiplier = new Setting<double>(3d);

        [HiddenSetting]
        public static readonly Setting<double> CornerZoomVelocityMultiplier = new Setting<double>(0.7);

        #endregion

        #region RebuildSettings

        [HiddenSetting]
        public static readonly Setting<int> TaskEnterLeaveTimeout = new Setting<int>(250);

        #endregion

        #region KeyboardSettings

        public static readonly Setting<int> KeyboardFirstActivationTimeout = new Setting<int>(608);

        public static readonly Setting<int> KeyboardSecondActivationTimeout = new Setting<int>(1254);

        public static readonly Setting<bool> KeyboardSound = new Setting<bool>(true);

        /// <summary>
        /// The creator runs once, when this class is initialised, so the path reflects the input
        /// language at start-up, not later changes.
        /// </summary>
        public static readonly Setting<string> KeyboardLanguageFilePath = new Setting<string>(() =>
        {
            // Starts from the most specific culture of the default input language.
            var layoutCulture = InputLanguage.DefaultInputLanguage.Culture;

            // Get the path of the executing assemly. This will be the path of this 
            // assembly in case it exists.
            var dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;

            // Check to see if the current culture neurtal name is found.
            while (!layoutCulture.Equals(CultureInfo.InvariantCulture))
            {
                // The culture name plus ".kbd" forms the file name inside the KeyboardLayouts
                // folder beside this assembly.
                var filePath = Path.Combine(dllPath, "KeyboardLayouts", layoutCulture.Name + ".kbd");
                if (File.Exists(filePath))
                {
                    return filePath;
                }
                // If we haven't found a match, go up one level in the tree of cultures. 
                layoutCulture = layoutCulture.Parent;
            }
            // Find english
            var englishLayoutPath = Path.Combine(dllPath, "KeyboardLayouts", "en.kbd");

            // An empty string means no layout file for the culture, its parents or English was
            // found.
            return !File.Exists(englishLayoutPath) ? string.Empty : englishLayoutPath;
        });

        [HiddenSetting]
        public static readonly Setting<string> DefaultKeyboardLanguageFolderName = new Setting<string>("KeyboardLayouts");

        [HiddenSetting]
        public static readonly Setting<string> KeyboardLanguageFileExtension = new Setting<string>("kbd");

        /// <summary>
        /// The amount of time after which the keyboard will update its probability of presence from
        /// false to true when gaze data is fully restored & calibrated (but no new fixation).
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<int> PresenceDetectionTimeoutInSeconds = new Setting<int>(45);

        #endregion

        #region Showclickmarker

        [HiddenSetting]
        public static readonly Setting<bool> ShowClickMarker = new Setting<bool>(true);

        [HiddenSetting]
        public static readonly Setting<double> FixationRadiusInDegrees = new Setting<double>(0.75);

        #endregion

        /// <summary>
        /// The setting shares its name with the enum type, so the default is qualified through its
        /// namespace.
        /// </summary>
        public static readonly Setting<TaskbarDockSide> TaskbarDockSide = new Setting<TaskbarDockSide>(Common.TaskbarDockSide.Right);

        #region FixationFilterSettings

        [HiddenSetting]
        public static readonly Setting<double> StandardFilterHighNoiseAlpha = new Setting<double>(0.2);

        [HiddenSetting]
        public static readonly Setting<double> StandardFilterLowNoiseAlpha = new Setting<double>(0.8);

        [HiddenSetting]
        public static readonly Setting<double> StandardFilterHighNoiseMedianTimeWindowInMilliseconds = new Setting<double>(225);

        [HiddenSetting]
        public static readonly Setting<double> StandardFilterLowNoiseMedianTimeWindowInMilliseconds = new Setting<double>(105);

        [HiddenSetting]
        public static readonly Setting<double> StandardFilterLowNoiseThresholdInMillimeters = new Setting<double>(15.70);

        [HiddenSetting]
        public static readonly Setting<double> StandardFilterHighNoiseThresholdInMillimeters = new Setting<double>(47.10);

        [HiddenSetting]
        public static readonly Setting<int> SelfAdjustingFilterNoiseMeteringTimeWindow = new Setting<int>(6000);

        #endregion

        /// <summary>
        /// Amount of time, measured in milliseconds, that defines the timeout, which informs the Gaze Selection layers that
        /// snapping has stopped if a gaze sample could not be obtained within the given time span.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<int> SnapCloseTimeout = new Setting<int>(30000);

        public static readonly Setting<bool> RevertToDefaultTaskForSwitch = new Setting<bool>(true);

        [HiddenSetting]
        public static readonly Setting<string> DefaultWorkflowForSwitch = new Setting<string>(string.Empty);

        [HiddenSetting]
        public static readonly Setting<bool> HideCursorWhilePerformingTasks = new Setting<bool>(true);

        public static readonly Setting<bool> UseWordPrediction = new Setting<bool>(true);

        public static readonly Setting<KeyboardSize> KeyboardSize = new Setting<KeyboardSize>(Settings.KeyboardSize.Large);

        /// <summary>
        /// Created with the parameterless Setting constructor, so its default is null for string.
        /// </summary>
        public static readonly Setting<string> KeyboardLanguageToWordPredictionLanguageMapping = new Setting<string>();

        /// <summary>
        /// Key is an enum, so it passes the value type check in SettingsStore.
        /// </summary>
        public static readonly Setting<Key> GazeSelectionPauseHotkey = new Setting<Key>(Key.F4);

        public static readonly Setting<Key> TaskbarForceHideHotkey = new Setting<Key>(Key.F2);

        /// <summary>
        /// True if the taskbar should hide when "No task" is selected. Will make the taskbar visible
        /// for one transitioning task BeforeSecondarySelect when "No task" is triggered.
        /// False if the taskbar should remain visible, workflows are selected the same way as other task)
        /// </summary>
        public static readonly Setting<bool> ForceHideTaskbar = new Setting<bool>(true);

        /// <summary>
        /// True if the taskbar should hide when "Mouse" is selected. The taskbar will be visible
        /// until a selected task requests the taskbar to deactivate
        /// False if the taskbar should remain visible independently of if the selected task
        /// wants the taskbar to hide or not
        /// </summary>
        public static readonly Setting<bool> GazeAutoHideTaskbar = new Setting<bool>(false);

        /// <summary>
        /// True if the taskbar should hide when "Switch as mouse" is selected. The taskbar will be visible
        /// until a selected task requests the taskbar to deactivate or a click is made
        /// False if the taskbar should remain visible independently of if the selected task
        /// wants the taskbar to hide or not
        /// </summary>
        public static readonly Setting<bool> SwitchAutoHideTaskbar = new Setting<bool>(false);

        /// <summary>
        /// True if the taskbar should display the track status (icon and circular bar)
        /// False if the taskbar should not display the track status. The track status information is still available
        /// and the modules subscribing to it are still processed while loosing tracking
        /// </summary>
        public static readonly Setting<bool> ShowTrackStatusInTaskbar = new Setting<bool>(false);

        /// <summary>
        /// The default is read from Paths when this class is initialised.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<string> LanguagePacksPath = new Setting<string>(Common.Settings.Paths.WordPredictionLanguagePacksFolder);

        [HiddenSetting]
        public static readonly Setting<string> UserDirectoryPath = new Setting<string>(Common.Settings.Paths.SwiftKeyUserFolder);

        [HiddenSetting]
        public static readonly Setting<int> MaxPredictionCount = new Setting<int>(6);

        [HiddenSetting]
        public static readonly Setting<bool> WordPredictionUseAutocorrect = new Setting<bool>(true);

        [HiddenSetting]
        public static readonly Setting<KeyboardDockSide> KeyboardDockside = new Setting<KeyboardDockSide>(KeyboardDockSide.None);

        /// <summary>
        /// True if the keyboard should close when clicking enter if the current text field supports
        /// enter as an action which does not insert a new line. False otherwise.
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<bool> CloseKeyboardOnEnterClick = new Setting<bool>(false);

        [HiddenSetting]
        public static readonly Setting<string> TaskVisibility = new Setting<string>(string.Empty);

        [HiddenSetting]
        public static readonly Setting<int> GlobalMouseClickDelayMouseUp = new Setting<int>(0);

        [HiddenSetting]
        public static readonly Setting<double> ControllerMarginLeft = new Setting<double>(0);

        [HiddenSetting]
        public static readonly Setting<double> ControllerMarginTop = new Setting<double>(0);

        [HiddenSetting]
        public static readonly Setting<double> ControllerMarginRight = new Setting<double>(0);

        [HiddenSetting]
        public static readonly Setting<double> ControllerMarginBottom = new Setting<double>(0);

        /// <summary>
        /// True if the gaze selection engine should enter a global pause
        /// </summary>
        [HiddenSetting]
        public static readonly Setting<bool> IsGlobalPause = new Setting<bool>(false, false);

        [HiddenSetting]
        public static readonly Setting<bool> RecoverCorruptedPredictionData = new Setting<bool>(false);

        public static readonly Setting<bool> ShowShortcutsPanelAnimation = new Setting<bool>(true);

        public static readonly Setting<bool> GatherStatisticsEnabled = new Setting<bool>(true);
        
        public static readonly Setting<bool> UseSoftwareRendering = new Setting<bool>(true);
    }
}
