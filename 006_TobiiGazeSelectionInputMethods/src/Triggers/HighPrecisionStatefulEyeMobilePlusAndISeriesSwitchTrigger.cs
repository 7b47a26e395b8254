/*
 * Builds a high-precision stateful switch trigger whose input is an
 * EyeMobilePlusAndISeriesSwitchInput, listening through the low-level hooks for the two imported
 * keys. All run-time behaviour comes from StatefulSwitchTriggerBase; this constructor only wires
 * in the imported triggers and two limits read from settings.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.InputMethods.GameController.Switch;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    /// <summary>
    /// The Shared creation policy gives one instance per MEF container, so the settings below are
    /// read once for all importers.
    /// </summary>
    [Export(typeof(ITrigger))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("Id", "HighPrecisionStatefulEyeMobilePlusAndISeriesSwitchTrigger")]
    public class HighPrecisionStatefulEyeMobilePlusAndISeriesSwitchTrigger : StatefulSwitchTriggerBase
    {
        /// <summary>
        /// The automatic switch activation limit is passed as a TimeSpan, while the zoom strategy
        /// change limit becomes the interval of a new OnetimeTimer. The import named
        /// SelectionStartedTrigger is passed as zoomStartedTrigger.
        /// </summary>
        [ImportingConstructor]
        public HighPrecisionStatefulEyeMobilePlusAndISeriesSwitchTrigger(
            IDateTimeProvider dateTimeProvider,
            ISettingsStore settingsStore,
            [Import("ChangeStrategyTrigger")] ManualTrigger changeStrategyTrigger,
            [Import("LongTimerTrigger")] ITrigger timerTrigger,
            ILowLevelHooksWrapper lowLevelHooksWrapper,
            [Import("SelectionStartedTrigger")] ManualTrigger zoomStartedTrigger,
            [Import("ResetTrigger")] ManualTrigger resetTrigger,
            [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne")] Key keyboardSwitchKeyOne,
            [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo")] Key keyboardSwitchKeyTwo)
            : base(
                new EyeMobilePlusAndISeriesSwitchInput(lowLevelHooksWrapper, keyboardSwitchKeyOne, keyboardSwitchKeyTwo),
                dateTimeProvider,
                TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.MaximumMillisecondsForAutomaticSwitchActivation)),
                changeStrategyTrigger,
                new OnetimeTimer
                {
                    IntervalInMilliseconds = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.MaximumMillisecondsForZoomStrategyChange)
                },
                timerTrigger,
                zoomStartedTrigger,
                resetTrigger)
        {
        }
    }
}
