/*
 * Builds a high-precision stateful switch trigger from a SwitchInput imported ready-made, unlike
 * the keyboard variants, which construct their input from hooks and keys. All run-time behaviour
 * comes from StatefulSwitchTriggerBase.
 */
using System;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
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
    [ExportMetadata("Id", "HighPrecisionStatefulSwitchTrigger")]
    public class HighPrecisionStatefulSwitchTrigger : StatefulSwitchTriggerBase
    {
        /// <summary>
        /// The activation limit becomes a TimeSpan, the zoom strategy change limit becomes a new
        /// OnetimeTimer's interval, and the SelectionStartedTrigger import fills
        /// zoomStartedTrigger.
        /// </summary>
        [ImportingConstructor]
        public HighPrecisionStatefulSwitchTrigger(
            IDateTimeProvider dateTimeProvider,
            ISettingsStore settingsStore,
            [Import("SwitchInput")] SwitchInput switchInput,
            [Import("ChangeStrategyTrigger")] ManualTrigger changeStrategyTrigger,
            [Import("LongTimerTrigger")] ITrigger timerTrigger,
            [Import("SelectionStartedTrigger")] ManualTrigger zoomStartedTrigger,
            [Import("ResetTrigger")] ManualTrigger resetTrigger)
            : base(
                switchInput,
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
