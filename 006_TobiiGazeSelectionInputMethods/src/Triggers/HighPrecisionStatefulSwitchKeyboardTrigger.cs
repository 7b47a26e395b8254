/*
 * Builds a high-precision stateful switch trigger whose input is a KeyboardInput, listening
 * through the low-level hooks for the one imported KeyboardSwitchKey. All run-time behaviour comes
 * from StatefulSwitchTriggerBase; this constructor only wires in the imported triggers and two
 * limits read from settings.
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
    /// read once.
    /// </summary>
    [Export(typeof(ITrigger))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("Id", "HighPrecisionStatefulSwitchKeyboardTrigger")]
    public class HighPrecisionStatefulSwitchKeyboardTrigger : StatefulSwitchTriggerBase
    {
        /// <summary>
        /// The activation limit becomes a TimeSpan, and the zoom strategy change limit becomes the
        /// interval of a new OnetimeTimer. The import named SelectionStartedTrigger fills
        /// zoomStartedTrigger.
        /// </summary>
        [ImportingConstructor]
        public HighPrecisionStatefulSwitchKeyboardTrigger(
            IDateTimeProvider dateTimeProvider,
            ISettingsStore settingsStore,
            [Import("ChangeStrategyTrigger")] ManualTrigger changeStrategyTrigger,
            [Import("LongTimerTrigger")] ITrigger timerTrigger,
            ILowLevelHooksWrapper lowLevelHooksWrapper,
            [Import("SelectionStartedTrigger")] ManualTrigger zoomStartedTrigger,
            [Import("ResetTrigger")] ManualTrigger resetTrigger,
            [Import("KeyboardSwitchKey")] Key keyboardSwitchKey)
            : base(
                new KeyboardInput(lowLevelHooksWrapper, keyboardSwitchKey),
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
