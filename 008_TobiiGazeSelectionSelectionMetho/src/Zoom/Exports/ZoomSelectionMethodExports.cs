/*
 * Builds the zoom-based gaze selection methods and the triggers that drive them, and publishes
 * them as MEF exports. The constructor reads settings once to configure a shared zoom bounds,
 * three timer triggers, three manual triggers and two offset-adjusting transformations, one
 * standard and one high precision. It then builds one zoom context and one UI controller, which
 * all six selection methods share. While the instance lives, settings-changed listeners and a
 * taskbar visibility handler push new values into those objects, and every selection method's
 * start event fires the shared SelectionStartedTrigger. Dispose detaches those listeners and
 * disposes the owned objects.
 */
namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Threading;

    using Common;
    using Common.DisplayAreaHandling;
    using Common.EyeTracking;
    using Common.Selection;
    using Common.Settings;
    using Common.Triggers;
    using Keyboard.Model;
    using Models;
    using StateMachine;

    using ZalreRia.SharedComponents.Utilities;

    public class ZoomSelectionMethodExports : DisposableBase
    {
        /// <summary>
        /// These names are the keys for restricted areas in the zoom bounds; the same names are
        /// used later to remove and re-add the areas, so add and remove calls must use identical
        /// strings.
        /// </summary>
        private const string TaskbarZoomBlockerName = "TaskbarZoomBlocker";
        private const string KeyboardBlockerName = "KeyboardBlocker";

        private readonly ISettingsStore _settingsStore;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly ITaskbarVisibilityMonitor _taskbarVisibilityMonitor;

        /// <summary>
        /// Both transformations share the bounds, coordinate provider, clock, snap calculator and
        /// ChangeStrategyTrigger. They differ in the velocity and duration settings they read, and
        /// the handlers below update each of them independently.
        /// </summary>
        private readonly OffsetAdjustingTransformation _standardTransformationCalculator;
        private readonly OffsetAdjustingTransformation _highPrecisionTransformationCalculator;
        private readonly IZoomBounds _zoomBounds;
        /// <summary>
        /// Shared by all six selection methods. It is not readonly because Dispose disposes it once
        /// and then clears it.
        /// </summary>
        private IZoomUIController _uiController;

        /// <summary>
        /// Construction order matters because later objects take earlier ones as arguments: the
        /// bounds come before the timer triggers and transformations, ChangeStrategyTrigger before
        /// both transformations, and everything the handlers write to before the listeners are
        /// registered.
        /// </summary>
        [ImportingConstructor]
        public ZoomSelectionMethodExports(
            Dispatcher dispatcher,
            ISettingsStore settingsStore,
            ICoordinateProvider coordinateProvider,
            IDisplayAreaProvider displayAreaProvider,
            ITriggerLocator triggerLocator,
            IRegionInteractionUiAccessPoint regionInteractionUiAccessPoint,
            ITaskbarVisibilityMonitor taskbarVisibilityMonitor)
        {
            _settingsStore = settingsStore;
            _displayAreaProvider = displayAreaProvider;
            _taskbarVisibilityMonitor = taskbarVisibilityMonitor;

            // Read once here and passed to CreateZoom below as a TimeSpan; this class registers no
            // listener for this setting.
            int milliSecondsBetweenRefresh = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.DefaultMillisecondsBetweenRefresh);

            // This single bounds instance is handed to every timer trigger, to both
            // transformations and to the zoom factory, so restricted-area changes made by the
            // handlers below reach all of them.
            _zoomBounds = new ZoomBounds(_displayAreaProvider)
            {
                ZoomWindowSize = new Size(
                    settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.ZoomWindowWidth),
                    settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.ZoomWindowHeight)),
                BoundsMargin = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.ZoomBoundsMargin)
            };
            _zoomBounds.AddRestrictedArea(
                TaskbarZoomBlockerName, 
                BlockingAreaCalculator.CalculateTaskbarBlockingArea(_displayAreaProvider));
            // The keyboard area starts as a zero-size Rect at the origin. It is replaced with a
            // calculated area only when the keyboard dock side setting changes.
            _zoomBounds.AddRestrictedArea(KeyboardBlockerName, new Rect());

            // Both transformations share one clock and one snap calculator, so the snap margin and
            // multiplier read here apply to standard and high precision alike. No listener in this
            // class updates them.
            DateTimeProvider dateTimeProvider = new DateTimeProvider();
            SmoothSnapCalculator snapCalculator = new SmoothSnapCalculator
            {
                ScalingCenterSnapMargin = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.ZoomCenterSnapMargin),
                SnapToSmoothSnapMarginMultiplier = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.SnapToSmoothSnapMultiplier)
            };
            // The three timer triggers share the bounds and coordinate provider and differ only in
            // base interval. ShortTimerTrigger and LongTimerTrigger read the same settings as the
            // standard and high precision ScalingDuration, and the duration handlers change each
            // pair together so the values stay equal.
            SwitchTimeoutTimerTrigger = new TimerTriggerExportBase(settingsStore, coordinateProvider, _zoomBounds)
                                            {
                                                BaseIntervalInMilliseconds = 
                                                    settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.SwitchToZoomOnLowestPrecisionTimeoutInMilliseconds)
                                            };
            ShortTimerTrigger = new TimerTriggerExportBase(settingsStore, coordinateProvider, _zoomBounds)
                                    {
                                        BaseIntervalInMilliseconds =
                                            settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.StandardZoomDurationInMilliseconds)
                                    };
            LongTimerTrigger = new TimerTriggerExportBase(settingsStore, coordinateProvider, _zoomBounds)
                                   {
                                       BaseIntervalInMilliseconds =
                                           settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.HighPrecisionZoomDurationInMilliseconds)
                                   };
            // Created before the transformations because both of them receive
            // ChangeStrategyTrigger. SelectionStartedTrigger is fired from
            // SelectionStartedHandler, while ResetTrigger is only exported here.
            ChangeStrategyTrigger = new ManualTrigger();
            SelectionStartedTrigger = new ManualTrigger();
            ResetTrigger = new ManualTrigger();

            // The standard and high precision transformations read the same settings except
            // ScalingVelocity and ScalingDuration. For example, a standard duration setting of 300
            // becomes TimeSpan.FromMilliseconds(300), which is 0.3 seconds.
            _standardTransformationCalculator = new OffsetAdjustingTransformation(
                _zoomBounds,
                coordinateProvider,
                dateTimeProvider,
                snapCalculator,
                ChangeStrategyTrigger)
                                                    {
                                                        ScalingVelocity = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardScalingVelocity),
                                                        StartPointWeight = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint),
                                                        ScalingDuration = TimeSpan.FromMilliseconds(
                                                            settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.StandardZoomDurationInMilliseconds)),
                                                        OutOfBoundsMarginFactor = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.OutOfBoundsMarginFactor),
                                                        UserReactionTimeoutInMilliseconds = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.UserReactionTimeoutInMilliseconds),
                                                        TimeToEvaluationInMilliseconds = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TimeToEvaluationInMilliseconds),
                                                        ScalingAccelerationConstant = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.ScalingAccelerationConstant),
                                                        ScalingAccelerationExponent = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.ScalingAccelerationExponent),
                                                        OvershootingFraction = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.OvershootingFraction),
                                                        CornerVelocityMultiplier = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.CornerZoomVelocityMultiplier)
                                                    };
            _highPrecisionTransformationCalculator = new OffsetAdjustingTransformation(
                _zoomBounds,
                coordinateProvider,
                dateTimeProvider,
                snapCalculator,
                ChangeStrategyTrigger)
                                                         {
                                                             ScalingVelocity =  settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.HighPrecisionScalingVelocity),
                                                             StartPointWeight = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint),
                                                             ScalingDuration = TimeSpan.FromMilliseconds(
                                                                 settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.HighPrecisionZoomDurationInMilliseconds)),
                                                             OutOfBoundsMarginFactor = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.OutOfBoundsMarginFactor),
                                                             UserReactionTimeoutInMilliseconds = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.UserReactionTimeoutInMilliseconds),
                                                             TimeToEvaluationInMilliseconds = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TimeToEvaluationInMilliseconds),
                                                             ScalingAccelerationConstant = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.ScalingAccelerationConstant),
                                                             ScalingAccelerationExponent = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.ScalingAccelerationExponent),
                                                             OvershootingFraction = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.OvershootingFraction),
                                                             CornerVelocityMultiplier = settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.CornerZoomVelocityMultiplier)
                                                         };

            // Registered only after every trigger and calculator the handlers write to exists, so
            // an immediate change notification finds no null target. Each registration is matched
            // by an unregister in Dispose with the same key, value type and handler.
            settingsStore.RegisterSettingsChangedListener<int>(GazeSelectionSettings.SwitchToZoomOnLowestPrecisionTimeoutInMilliseconds, SwitchToZoomOnLowestPrecisionTimeoutSettingChangedHandler);
            settingsStore.RegisterSettingsChangedListener<int>(GazeSelectionSettings.StandardZoomDurationInMilliseconds, StandardZoomDurationSettingChangedHandler);
            settingsStore.RegisterSettingsChangedListener<int>(GazeSelectionSettings.HighPrecisionZoomDurationInMilliseconds, HighPrecisionZoomDurationSettingChangedHandler);
            settingsStore.RegisterSettingsChangedListener<double>(GazeSelectionSettings.StandardScalingVelocity, StandardScalingVelocitySettingChangedHandler);
            settingsStore.RegisterSettingsChangedListener<double>(GazeSelectionSettings.HighPrecisionScalingVelocity, HighPrecisionScalingVelocitySettingChangedHandler);
            settingsStore.RegisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide, TaskbarDockSideSettingChangedHandler);
            settingsStore.RegisterSettingsChangedListener<KeyboardDockSide>(GazeSelectionSettings.KeyboardDockside, KeyboardDocksideSettingChangedHandler);

            // Located rather than created here, and passed to the factory as its refresh loop
            // trigger.
            ITrigger refreshLoopTrigger = triggerLocator.Locate(TriggerType.CoordinateStarvationTrigger);
            ZoomFactory zoomFactory = new ZoomFactory(dispatcher, _zoomBounds, coordinateProvider, _settingsStore, refreshLoopTrigger);

            // One zoom context and one UI controller are built and handed to all six selection
            // methods, so every variant works through the same context and controller. A refresh
            // setting of 33, for example, becomes a 33 ms interval.
            IZoomContext zoomContext =
                zoomFactory.CreateZoom(TimeSpan.FromMilliseconds(milliSecondsBetweenRefresh), regionInteractionUiAccessPoint);
            _uiController = zoomFactory.CreateZoomUI(zoomContext);

            // The three variants per transformation differ only in their trailing constructor
            // arguments: none, false, or true and true.
            StandardZoomSelectionMethod = new ZoomSelectionMethod(zoomContext, _uiController, _standardTransformationCalculator);
            StandardZoomSelectionMethodWithoutClickMarker = new ZoomSelectionMethod(zoomContext, _uiController, _standardTransformationCalculator, false);
            StandardZoomSelectionMethodWithConfirmation = new ZoomSelectionMethod(zoomContext, _uiController, _standardTransformationCalculator, true, true);
            HighPrecisionZoomSelectionMethod = new ZoomSelectionMethod(zoomContext, _uiController, _highPrecisionTransformationCalculator);
            HighPrecisionZoomSelectionMethodWithoutClickMarker = new ZoomSelectionMethod(zoomContext, _uiController, _highPrecisionTransformationCalculator, false);
            HighPrecisionZoomSelectionMethodWithConfirmation = new ZoomSelectionMethod(zoomContext, _uiController, _highPrecisionTransformationCalculator, true, true);

            // Every variant feeds the same handler, so a selection start from any of them fires
            // the single SelectionStartedTrigger.
            StandardZoomSelectionMethod.SelectionStarted += SelectionStartedHandler;
            StandardZoomSelectionMethodWithoutClickMarker.SelectionStarted += SelectionStartedHandler;
            StandardZoomSelectionMethodWithConfirmation.SelectionStarted += SelectionStartedHandler;
            HighPrecisionZoomSelectionMethod.SelectionStarted += SelectionStartedHandler;
            HighPrecisionZoomSelectionMethodWithoutClickMarker.SelectionStarted += SelectionStartedHandler;
            HighPrecisionZoomSelectionMethodWithConfirmation.SelectionStarted += SelectionStartedHandler;

            // The handler adds the taskbar restricted area when the taskbar shows and removes it
            // when the taskbar hides.
            _taskbarVisibilityMonitor.TaskbarVisibilityChanged += OnTaskbarVisibilityChanged;
        }

        /// <summary>
        /// Timer triggers are exported under the ITrigger contract with an Id metadata value equal
        /// to the contract name, so importers can choose them by Id. The manual triggers and
        /// selection methods below are exported by contract name only, with their concrete property
        /// types.
        /// </summary>
        [Export("SwitchTimeoutTimerTrigger", typeof(ITrigger)), ExportMetadata("Id", "SwitchTimeoutTimerTrigger")]
        public TimerTriggerExportBase SwitchTimeoutTimerTrigger { get; private set; }

        [Export("ShortTimerTrigger", typeof(ITrigger)), ExportMetadata("Id", "ShortTimerTrigger")]
        public TimerTriggerExportBase ShortTimerTrigger { get; private set; }

        [Export("LongTimerTrigger", typeof(ITrigger)), ExportMetadata("Id", "LongTimerTrigger")]
        public TimerTriggerExportBase LongTimerTrigger { get; private set; }

        [Export("ChangeStrategyTrigger")]
        public ManualTrigger ChangeStrategyTrigger { get; private set; }

        [Export("SelectionStartedTrigger")]
        public ManualTrigger SelectionStartedTrigger { get; private set; }

        [Export("ResetTrigger")]
        public ManualTrigger ResetTrigger { get; private set; }

        [Export("StandardZoomSelectionMethod")]
        public ZoomSelectionMethod StandardZoomSelectionMethod { get; private set; }

        [Export("StandardZoomSelectionMethodWithoutClickMarker")]
        public ZoomSelectionMethod StandardZoomSelectionMethodWithoutClickMarker { get; private set; }

        [Export("StandardZoomSelectionMethodWithConfirmation")]
        public ZoomSelectionMethod StandardZoomSelectionMethodWithConfirmation { get; private set; }

        [Export("HighPrecisionZoomSelectionMethod")]
        public ZoomSelectionMethod HighPrecisionZoomSelectionMethod { get; private set; }

        [Export("HighPrecisionZoomSelectionMethodWithoutClickMarker")]
        public ZoomSelectionMethod HighPrecisionZoomSelectionMethodWithoutClickMarker { get; private set; }

        [Export("HighPrecisionZoomSelectionMethodWithConfirmation")]
        public ZoomSelectionMethod HighPrecisionZoomSelectionMethodWithConfirmation { get; private set; }

        /// <summary>
        /// Work happens only on the managed path. Listeners and the taskbar event are detached
        /// first, so no handler writes to objects that are being disposed. Then the
        /// transformations, the six selection methods and finally the shared UI controller are
        /// disposed. The base class runs in either case.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _settingsStore.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.SwitchToZoomOnLowestPrecisionTimeoutInMilliseconds, SwitchToZoomOnLowestPrecisionTimeoutSettingChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.StandardZoomDurationInMilliseconds, StandardZoomDurationSettingChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.HighPrecisionZoomDurationInMilliseconds, HighPrecisionZoomDurationSettingChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<double>(GazeSelectionSettings.StandardScalingVelocity, StandardScalingVelocitySettingChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<double>(GazeSelectionSettings.HighPrecisionScalingVelocity, HighPrecisionScalingVelocitySettingChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide, TaskbarDockSideSettingChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<KeyboardDockSide>(GazeSelectionSettings.KeyboardDockside, KeyboardDocksideSettingChangedHandler);
                _taskbarVisibilityMonitor.TaskbarVisibilityChanged -= OnTaskbarVisibilityChanged;

                _standardTransformationCalculator.Dispose();
                _highPrecisionTransformationCalculator.Dispose();

                StandardZoomSelectionMethod.Dispose();
                StandardZoomSelectionMethodWithoutClickMarker.Dispose();
                StandardZoomSelectionMethodWithConfirmation.Dispose();
                HighPrecisionZoomSelectionMethod.Dispose();
                HighPrecisionZoomSelectionMethodWithoutClickMarker.Dispose();
                HighPrecisionZoomSelectionMethodWithConfirmation.Dispose();

                if (StandardZoomSelectionMethod != null)
                {
                    StandardZoomSelectionMethod.SelectionStarted -= SelectionStartedHandler;
                }

                if (StandardZoomSelectionMethodWithoutClickMarker != null)
                {
                    StandardZoomSelectionMethodWithoutClickMarker.SelectionStarted -= SelectionStartedHandler;
                }

                if (StandardZoomSelectionMethodWithConfirmation != null)
                {
                    StandardZoomSelectionMethodWithConfirmation.SelectionStarted -= SelectionStartedHandler;
                }

                if (HighPrecisionZoomSelectionMethod != null)
                {
                    HighPrecisionZoomSelectionMethod.SelectionStarted -= SelectionStartedHandler;
                }

                if (HighPrecisionZoomSelectionMethodWithoutClickMarker != null)
                {
                    HighPrecisionZoomSelectionMethodWithoutClickMarker.SelectionStarted -= SelectionStartedHandler;
                }

                if (HighPrecisionZoomSelectionMethodWithConfirmation != null)
                {
                    HighPrecisionZoomSelectionMethodWithConfirmation.SelectionStarted -= SelectionStartedHandler;
                }

                // Clearing the properties drops this instance's references to the disposed
                // selection methods.
                StandardZoomSelectionMethod = null;
                StandardZoomSelectionMethodWithoutClickMarker = null;
                StandardZoomSelectionMethodWithConfirmation = null;
                HighPrecisionZoomSelectionMethod = null;
                HighPrecisionZoomSelectionMethodWithoutClickMarker = null;
                HighPrecisionZoomSelectionMethodWithConfirmation = null;

                // The controller is shared by all six methods, so it is disposed once, here, after
                // them. The null check and the reset to null make a repeated call skip it.
                if (_uiController != null)
                {
                    _uiController.Dispose();
                    _uiController = null;
                }
            }

            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// The new value is applied to the trigger's base interval as it arrives, with no range
        /// check in this class.
        /// </summary>
        private void SwitchToZoomOnLowestPrecisionTimeoutSettingChangedHandler(object sender, SettingsChangedEventArgs<int> e)
        {
            SwitchTimeoutTimerTrigger.BaseIntervalInMilliseconds = e.NewValue;
        }

        /// <summary>
        /// Keeps ShortTimerTrigger's interval equal to the standard scaling duration, as the
        /// constructor set them. For example, a new value of 400 sets both to 400 ms.
        /// </summary>
        private void StandardZoomDurationSettingChangedHandler(object sender, SettingsChangedEventArgs<int> e)
        {
            _standardTransformationCalculator.ScalingDuration = TimeSpan.FromMilliseconds(e.NewValue);
            ShortTimerTrigger.BaseIntervalInMilliseconds = e.NewValue;
        }

        /// <summary>
        /// Keeps LongTimerTrigger's interval equal to the high precision scaling duration, in the
        /// same way as the standard handler.
        /// </summary>
        private void HighPrecisionZoomDurationSettingChangedHandler(object sender, SettingsChangedEventArgs<int> e)
        {
            _highPrecisionTransformationCalculator.ScalingDuration = TimeSpan.FromMilliseconds(e.NewValue);
            LongTimerTrigger.BaseIntervalInMilliseconds = e.NewValue;
        }

        /// <summary>
        /// Only the velocity changes here; the high precision duration has its own handler.
        /// </summary>
        private void HighPrecisionScalingVelocitySettingChangedHandler(object sender, SettingsChangedEventArgs<double> e)
        {
            _highPrecisionTransformationCalculator.ScalingVelocity = e.NewValue;
        }

        private void StandardScalingVelocitySettingChangedHandler(object sender, SettingsChangedEventArgs<double> e)
        {
            _standardTransformationCalculator.ScalingVelocity = e.NewValue;
        }

        /// <summary>
        /// The new dock side is not read from e; the area is recomputed from the display area
        /// provider. Removing the entry by name before adding it replaces the previous entry under
        /// TaskbarZoomBlockerName.
        /// </summary>
        private void TaskbarDockSideSettingChangedHandler(object sender, SettingsChangedEventArgs<TaskbarDockSide> e)
        {
            _zoomBounds.RemoveRestrictedArea(TaskbarZoomBlockerName);
            _zoomBounds.AddRestrictedArea(
                TaskbarZoomBlockerName, 
                BlockingAreaCalculator.CalculateTaskbarBlockingArea(_displayAreaProvider));
        }

        /// <summary>
        /// Here the dock side comes from e.NewValue. The remove-then-add pair swaps the entry under
        /// KeyboardBlockerName, including the zero-size one set in the constructor.
        /// </summary>
        private void KeyboardDocksideSettingChangedHandler(object sender, SettingsChangedEventArgs<KeyboardDockSide> e)
        {
            _zoomBounds.RemoveRestrictedArea(KeyboardBlockerName);
            _zoomBounds.AddRestrictedArea(
                KeyboardBlockerName,
                BlockingAreaCalculator.CalculateKeyboardBlockingArea(e.NewValue, _displayAreaProvider));
        }

        /// <summary>
        /// Passes Nil because the trigger carries no payload, so which selection method started is
        /// not forwarded.
        /// </summary>
        private void SelectionStartedHandler(object sender, SelectionStartedEventArgs e)
        {
            SelectionStartedTrigger.Trigger(new Nil());
        }

        /// <summary>
        /// Taskbar visibility toggles the taskbar restricted area: when the taskbar is shown, the
        /// area is recalculated and added under TaskbarZoomBlockerName; when it is hidden, the area
        /// is removed by the same name.
        /// </summary>
        private void OnTaskbarVisibilityChanged(object sender, TaskbarVisibilityEventArgs eventArgs)
        {
            if (eventArgs.IsVisible)
            {
                _zoomBounds.AddRestrictedArea(
                    TaskbarZoomBlockerName, 
                    BlockingAreaCalculator.CalculateTaskbarBlockingArea(_displayAreaProvider));
            }
            else
            {
                _zoomBounds.RemoveRestrictedArea(TaskbarZoomBlockerName);
            }
        }
    }
}
