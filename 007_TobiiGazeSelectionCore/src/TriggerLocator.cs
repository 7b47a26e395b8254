/*
 * Maps each TriggerType to a trigger factory according to the current ActivationMethod setting,
 * and creates triggers on request. The constructor fills the map from the stored setting and
 * subscribes to changes to it. Each change clears the map and rebuilds it through
 * PopulateTriggerFactories, which applies the fixation or switch bindings first and then the two
 * entries shared by both modes. Locate looks the type up and asks its factory for a trigger,
 * passing the container and the KeyboardSwitchTriggerEnabled setting as it reads at that moment.
 * The factory instances are created once per locator and are only rebound to keys when the mode
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Core
{
    public class TriggerLocator : ITriggerLocator
    {
        /// <summary>
        /// Current mapping for the active mode. It is cleared and refilled on every
        /// ActivationMethod change, so no entry from the previous mode survives. In fixation mode
        /// two keys hold null instead of a factory.
        /// </summary>
        private readonly IDictionary<TriggerType, ITriggerFactory> _triggerFactories = new Dictionary<TriggerType, ITriggerFactory>();

        /// <summary>
        /// Passed to each factory's CreateTrigger call; the locator makes no other use of it.
        /// </summary>
        private readonly ICompositionFacade _container;
        /// <summary>
        /// Supplies the activation method at construction and raises the change notifications. It
        /// is read again on each Locate call for the keyboard switch flag.
        /// </summary>
        private readonly ISettingsStore _settingsStore;

        // Specific trigger factories.
        private readonly ITriggerFactory _coordinateStarvationTriggerFactory = new ExportIdTriggerFactory("CoordinateStarvationTrigger");
        /// <summary>
        /// Composite factories are built from three export names each. Like every factory field
        /// here, these instances live as long as the locator and are shared between both modes, so
        /// a mode switch rebinds keys without creating new factories.
        /// </summary>
        private readonly ITriggerFactory _basicSwitchTriggerFactory = new CompositeTriggerFactory("BasicSwitchTrigger", "BasicEyeMobilePlusAndISeriesSwitchTrigger", "BasicKeyTrigger");
        private readonly ITriggerFactory _basicSwitchReleaseTriggerFactory = new CompositeTriggerFactory("BasicSwitchReleaseTrigger", "BasicEyeMobilePlusAndISeriesSwitchReleaseTrigger", "BasicKeyReleaseTrigger");
        private readonly ITriggerFactory _fixationTriggerFactory = new ExportIdTriggerFactory("FixationTrigger");
        /// <summary>
        /// The three timer factories use the contract-name factory type; the single-name factories
        /// around them use the export-id type.
        /// </summary>
        private readonly ITriggerFactory _switchTimeoutTimerTriggerFactory = new ContractNameExportTriggerFactory("SwitchTimeoutTimerTrigger");
        private readonly ITriggerFactory _shortTimerTriggerFactory = new ContractNameExportTriggerFactory("ShortTimerTrigger");
        private readonly ITriggerFactory _longTimerTriggerFactory = new ContractNameExportTriggerFactory("LongTimerTrigger");
        private readonly ITriggerFactory _dwellTriggerFactory = new ExportIdTriggerFactory("DwellTrigger");
        private readonly ITriggerFactory _dwellAndCursorFeedbackTriggerFactory = new ExportIdTriggerFactory("ActivationFeedbackTrigger");
        private readonly ITriggerFactory _cursorFeedbackTriggerFactory = new ExportIdTriggerFactory("CursorFeedbackTrigger");
        private readonly ITriggerFactory _physicalMouseClickTriggerFactory = new ExportIdTriggerFactory("PhysicalMouseClickTrigger");
        private readonly ITriggerFactory _physicalKeyboardActivityTriggerFactory = new ExportIdTriggerFactory("LowLevelKeyboardActivityTrigger");
        private readonly ITriggerFactory _applicationShutdownTriggerFactory = new ExportIdTriggerFactory("ApplicationShutdownTrigger");
        private readonly ITriggerFactory _desktopGazeAreaTriggerFactory = new ExportIdTriggerFactory("DesktopGazeAreaTrigger");
        private readonly ITriggerFactory _desktopGazeAreaWithFixedOffsetTriggerFactory = new ExportIdTriggerFactory("DesktopGazeAreaWithFixedOffsetTrigger");
        private readonly ITriggerFactory _desktopGazeAreaWithTaskbarWidthOffsetTriggerFactory = new ExportIdTriggerFactory("DesktopGazeAreaWithTaskbarWidthOffsetTrigger");
        private readonly ITriggerFactory _pointSwitchTriggerFactory = new CompositeTriggerFactory("PointSwitchTrigger", "PointEyeMobilePlusAndISeriesSwitchTrigger", "PointKeyTrigger");
        private readonly ITriggerFactory _cursorFeedbackPointSwitchTriggerFactory = new CompositeTriggerFactory("CursorFeedbackPointSwitchTrigger", "CursorFeedbackPointEyeMobilePlusAndISeriesSwitchTrigger", "CursorFeedbackPointKeyTrigger");
        private readonly ITriggerFactory _standardStatefulSwitchTriggerFactory = new CompositeTriggerFactory("StandardStatefulSwitchTrigger", "StandardStatefulEyeMobilePlusAndISeriesSwitchTrigger", "StandardStatefulSwitchKeyboardTrigger");
        private readonly ITriggerFactory _highPrecisionStatefulSwitchTriggerFactory = new CompositeTriggerFactory("HighPrecisionStatefulSwitchTrigger", "HighPrecisionStatefulEyeMobilePlusAndISeriesSwitchTrigger", "HighPrecisionStatefulSwitchKeyboardTrigger");

        /// <summary>
        /// Both arguments are required. A null one throws before any field is set or any listener
        /// is registered.
        /// </summary>
        public TriggerLocator(ICompositionFacade container, ISettingsStore settingsStore)
        {
            if (container == null) 
            {
                throw new ArgumentNullException("container");
            }

            if (settingsStore == null)
            {
                throw new ArgumentNullException("settingsStore");
            }

            _container = container;
            _settingsStore = settingsStore;

            // Keeps the map in step with later changes to the setting. The locator never
            // unregisters this listener.
            _settingsStore.RegisterSettingsChangedListener<ActivationMethod>(GazeSelectionSettings.ActivationMethod, OnActivationMethodChanged);

            // Initial fill from the stored value or its default. A value other than Fixation or
            // Switch makes the constructor itself throw InvalidOperationException.
            PopulateTriggerFactories(_settingsStore.GetValueOrDefault<ActivationMethod>(GazeSelectionSettings.ActivationMethod));
        }

        /// <summary>
        /// Throws ArgumentException for any type with no key in the current map, for example every
        /// type after a failed rebuild has left the map empty. The keyboard flag is read on each
        /// call, so toggling it affects triggers created afterwards without a rebuild. Every call
        /// goes through CreateTrigger again, even when several keys share one factory.
        /// </summary>
        public ITrigger Locate(TriggerType triggerType)
        {
            if (!_triggerFactories.ContainsKey(triggerType))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "No trigger named {0} is avaliable.", triggerType));
            }

            return _triggerFactories[triggerType].CreateTrigger(_container, _settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.KeyboardSwitchTriggerEnabled));
        }


        /// <summary>
        /// Settings-change callback that discards the whole map and rebuilds it for the new mode.
        /// Clear runs before PopulateTriggerFactories, so if the new value is neither Fixation nor
        /// Switch, the throw leaves the map empty. Every later Locate call then fails with
        /// ArgumentException until a valid value arrives.
        /// </summary>
        private void OnActivationMethodChanged(object sender, SettingsChangedEventArgs<ActivationMethod> eventArgs)
        {
            // Flush existing
            _triggerFactories.Clear();
            PopulateTriggerFactories(eventArgs.NewValue);
        }

        /// <summary>
        /// Applies the mode bindings first and then writes the two common keys. Because the
        /// dictionary indexer overwrites, the common entries would win over any mode method that
        /// bound the same keys. Example: with Switch, BeginTrigger is bound to the point-switch
        /// composite, and then CoordinateStarvationTrigger and SwitchTrigger are added.
        /// </summary>
        private void PopulateTriggerFactories(ActivationMethod activationMethod)
        {
            switch (activationMethod)
            {
                case ActivationMethod.Fixation:
                {
                    PopulateFixationTriggerFactories();
                    break;
                }
                case ActivationMethod.Switch:
                {
                    PopulateSwitchTriggerFactories();
                    break;
                }
                // The throw comes before the common keys are written, so a failed populate adds
                // nothing.
                default:
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Unknown activation method {0}", activationMethod));
                }
            }

            // Populate common triggers/timers.
            _triggerFactories[TriggerType.CoordinateStarvationTrigger] = _coordinateStarvationTriggerFactory;
            // SwitchTrigger gets the basic switch composite in both modes, including Fixation.
            _triggerFactories[TriggerType.SwitchTrigger] = _basicSwitchTriggerFactory;
        }

        /// <summary>
        /// Fixation-mode bindings. One fixation factory serves BeginTrigger, EndTrigger and
        /// CloseDownTrigger, and one dwell factory serves both dwell keys. The begin and end timers
        /// use the short and long timer factories.
        /// </summary>
        private void PopulateFixationTriggerFactories()
        {
            // Trigger to begin actions.
            _triggerFactories[TriggerType.BeginTrigger] = _fixationTriggerFactory;
            _triggerFactories[TriggerType.BeginTimer] = _shortTimerTriggerFactory;

            // Trigger to end/cancel actions.
            _triggerFactories[TriggerType.EndTrigger] = _fixationTriggerFactory;
            _triggerFactories[TriggerType.EndTimer] = _longTimerTriggerFactory;
            _triggerFactories[TriggerType.TimerEndDwellTrigger] = _dwellTriggerFactory;

            // Trigger to start close down.
            _triggerFactories[TriggerType.CloseDownTrigger] = _fixationTriggerFactory;
            _triggerFactories[TriggerType.CloseDownDwellTrigger] = _dwellTriggerFactory;

            // Release triggers.
            _triggerFactories[TriggerType.SwitchTimeoutTimerTrigger] = null;

            // Like SwitchTimeoutTimerTrigger above, this key is kept with a null value rather than
            // left out, so the map holds the same key set as in switch mode.
            _triggerFactories[TriggerType.BasicSwitchReleaseTrigger] = null;

            // Other handy triggers
            _triggerFactories[TriggerType.PhysicalMouseClickTrigger] = _physicalMouseClickTriggerFactory;
            _triggerFactories[TriggerType.PhysicalKeyboardActivityTrigger] = _physicalKeyboardActivityTriggerFactory;
            // In this mode ContinousActivationFeedbackTrigger uses the factory exported as
            // ActivationFeedbackTrigger. Switch mode binds the cursor-feedback point-switch
            // composite here instead.
            _triggerFactories[TriggerType.ContinousActivationFeedbackTrigger] = _dwellAndCursorFeedbackTriggerFactory;
            _triggerFactories[TriggerType.ActivationFeedbackTrigger] = _cursorFeedbackTriggerFactory;

            // Desktop gazearea tracker triggers
            _triggerFactories[TriggerType.DesktopGazeAreaTrigger] = _desktopGazeAreaTriggerFactory;
            _triggerFactories[TriggerType.DesktopGazeAreaWithFixedOffsetTrigger] = _desktopGazeAreaWithFixedOffsetTriggerFactory;
            _triggerFactories[TriggerType.DesktopGazeAreaWithTaskbarWidthOffsetTrigger] = _desktopGazeAreaWithTaskbarWidthOffsetTriggerFactory;
            // GazeOutsideDesktopTrigger is served by the factory exported as
            // ApplicationShutdownTrigger, in this mode and in switch mode alike.
            _triggerFactories[TriggerType.GazeOutsideDesktopTrigger] = _applicationShutdownTriggerFactory;
        }

        /// <summary>
        /// Switch-mode bindings over the same keys as fixation mode. The begin, end, dwell and
        /// close-down keys all point at the point-switch composite. The two timers point at the
        /// stateful switch composites. Both release keys get real factories instead of null.
        /// </summary>
        private void PopulateSwitchTriggerFactories()
        {
            // Trigger to begin actions.
            _triggerFactories[TriggerType.BeginTrigger] = _pointSwitchTriggerFactory;
            _triggerFactories[TriggerType.BeginTimer] = _standardStatefulSwitchTriggerFactory;

            // Trigger to end/cancel actions.
            _triggerFactories[TriggerType.EndTrigger] = _pointSwitchTriggerFactory;
            _triggerFactories[TriggerType.EndTimer] = _highPrecisionStatefulSwitchTriggerFactory;
            // Here the dwell keys reuse the point-switch composite rather than the dwell factory.
            _triggerFactories[TriggerType.TimerEndDwellTrigger] = _pointSwitchTriggerFactory;

            // Trigger to start close down.
            _triggerFactories[TriggerType.CloseDownTrigger] = _pointSwitchTriggerFactory;
            _triggerFactories[TriggerType.CloseDownDwellTrigger] = _pointSwitchTriggerFactory;

            // Release triggers.
            _triggerFactories[TriggerType.SwitchTimeoutTimerTrigger] = _switchTimeoutTimerTriggerFactory;

            // Switch mode is the only mode in which both release keys resolve to a factory.
            _triggerFactories[TriggerType.BasicSwitchReleaseTrigger] = _basicSwitchReleaseTriggerFactory;

            // Other handy triggers
            _triggerFactories[TriggerType.PhysicalMouseClickTrigger] = _physicalMouseClickTriggerFactory;
            _triggerFactories[TriggerType.PhysicalKeyboardActivityTrigger] = _physicalKeyboardActivityTriggerFactory;
            _triggerFactories[TriggerType.ContinousActivationFeedbackTrigger] = _cursorFeedbackPointSwitchTriggerFactory;
            _triggerFactories[TriggerType.ActivationFeedbackTrigger] = _cursorFeedbackTriggerFactory;

            // Desktop gazearea tracker triggers
            _triggerFactories[TriggerType.DesktopGazeAreaTrigger] = _desktopGazeAreaTriggerFactory;
            _triggerFactories[TriggerType.DesktopGazeAreaWithFixedOffsetTrigger] = _desktopGazeAreaWithFixedOffsetTriggerFactory;
            _triggerFactories[TriggerType.DesktopGazeAreaWithTaskbarWidthOffsetTrigger] = _desktopGazeAreaWithTaskbarWidthOffsetTriggerFactory;
            // The desktop gaze-area and outside-desktop bindings are identical in both modes.
            _triggerFactories[TriggerType.GazeOutsideDesktopTrigger] = _applicationShutdownTriggerFactory;
        }
    }
}
