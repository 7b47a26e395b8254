/*
 * Builds two feedback triggers and exposes them to MEF composition as ITrigger exports, told apart
 * by their Id metadata. Both are moving-cursor decorators. One wraps a dwell feedback trigger, and
 * the other is built with the overload that takes no inner trigger. Construction runs
 * synchronously through the supplied dispatcher, so both properties are set before the constructor
 * returns.
 */
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class ActivationFeedbackTriggerExports
    {
        [ImportingConstructor]
        public ActivationFeedbackTriggerExports(IEyeTrackedScreenProvider eyeTrackedScreenProvider, IActivationFeedbackProvider activationFeedbackProvider, ICoordinateProvider coordinateProvider, ISettingsStore settingsStore, ILowLevelHooksWrapper lowLevelHooksWrapper, Dispatcher dispatcher)
        {
            // Invoke blocks until the delegate has run on the dispatcher's thread, so the triggers
            // are created on that thread rather than on the composition thread.
            dispatcher.Invoke(() =>
            {
                var dwellCompletedNotification = new DwellFeedbackTrigger(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, settingsStore, lowLevelHooksWrapper, dispatcher);
                // The dwell trigger is not exported on its own; consumers reach it only through
                // this decorator.
                DwellAndCursorFeedbackTrigger = new MovingCursorTriggerDecorator(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, dwellCompletedNotification, lowLevelHooksWrapper, dispatcher);
                CursorFeedbackTrigger = new MovingCursorTriggerDecorator(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, lowLevelHooksWrapper, dispatcher);
            });
        }
        
        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "ActivationFeedbackTrigger")] 
        public ITrigger DwellAndCursorFeedbackTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "CursorFeedbackTrigger")] 
        public ITrigger CursorFeedbackTrigger { get; private set; } 
    }
}
