/*
 * Builds a one-step zoom partial workflow whose start state either hands off at once or opens gaze
 * interaction for a set of click workflows. For the eight sticky workflows with a manually
 * fireable start trigger, the start state fires that trigger itself. With fixation activation and
 * one of four click workflows, it unblocks interaction and subscribes to the start trigger and to
 * workflow changes. Whichever of those fires first blocks interaction again and drops both
 * subscriptions.
 */
namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System;
    using System.Windows;
    using Common.Selection;
    using Common.EyeTracking;
    using Common.Triggers;
    using Common.Settings;
    using Models;
    using StateMachine;
    using Common;

    public class SingleZoomPartialBase : ZoomPartialWorkflowBase
    {
        /// <summary>
        /// Kept in fields so that BlockInteractionAndUnsubscribeFromTriggers can detach from the
        /// same instances the start state subscribed to.
        /// </summary>
        private readonly ITrigger _startTrigger;
        private readonly INotifyWorkflowChanged _notifyWorkflowChanged;
        private readonly IInteractionController _interactionController;

        public SingleZoomPartialBase(ZoomSelectionMethod zoomSelectionMethod,
            ITrigger startTrigger, 
            ITrigger stopTrigger, 
            ITrigger applicationShutdownTrigger,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController,
            ISettingsStore settingsStore)
            : base(zoomSelectionMethod)
        {
            _startTrigger = startTrigger;
            _notifyWorkflowChanged = notifyWorkflowChanged;
            _interactionController = interactionController;
            // This is null when the start trigger cannot be fired by hand, and then the
            // sticky-workflow shortcut below is skipped.
            var manualStartTrigger = startTrigger as IManualTrigger;

            this.StartState = new DelegateState<object>(
                "SingleZoomPartialBase.StartState",
                obj =>
                {
                    // For a sticky workflow, the start trigger is fired with the incoming data and
                    // the return skips the activation handling; a sticky workflow with a
                    // non-manual trigger falls through.
                    if(_notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyMoveCursorWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyMoveCursorWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyLeftClickWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyLeftClickWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyRightClickWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyRightClickWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyDoubleClickWorkflowName ||
                       _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyDoubleClickWorkflowName)
                    {
                        if (manualStartTrigger != null)
                        {
                            manualStartTrigger.Trigger(obj);
                            return;
                        }
                    }

                    // The setting is read on each entry into the start state, so a change takes
                    // effect on the next selection without rebuilding the workflow.
                    var activationMethod = settingsStore.GetValueOrDefault(GazeSelectionSettings.ActivationMethod);
                    if (activationMethod == ActivationMethod.Fixation)
                    {
                        // Only these four click workflows unblock interaction; any other workflow,
                        // or a non-fixation activation method, leaves the interaction controller
                        // untouched.
                        if (notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.LeftClickWorkflowName ||
                            notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionLeftClickWorkflowName ||
                            notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.DoubleClickWorkflowName ||
                            notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionDoubleClickWorkflowName)
                        {
                            // regular unlimited selections use gaze interaction
                            interactionController.UnblockInteraction();

                            // callbacks for block interaction
                            startTrigger.Triggered += this.StartTriggerOnTriggered;
                            // Both subscriptions lead to the same cleanup, so a workflow switch
                            // before the trigger fires still blocks interaction again.
                            notifyWorkflowChanged.CurrentWorkflowChanging += this.NotifyWorkflowChangedOnCurrentWorkflowChanging;
                        }
                    }
                });

            // Failure and success states hold no UI and only raise the matching event; success
            // passes the state's data on unchanged.
            this.FailureState = new DelegateState(
                "SingleZoomPartialBase.FailureState",
                () => this.OnFailed(new FailedEventArgs()));

            this.SuccessState = new DelegateState<object>(
                "SingleZoomPartialBase.SuccessState",
                (obj) => this.OnSucceeded(new SucceededEventArgs(obj)));

            // set up the workflow
            this.CreatePartialWorkflow(startTrigger, stopTrigger, applicationShutdownTrigger);

            // add the stop trigger as an disposable if it's a disposable trigger
            var stopDisposable = (object)stopTrigger as IDisposable;
            // Only a stop trigger that implements IDisposable is handed to the base class for
            // disposal.
            if (stopDisposable != null)
            {
                this.AddDisposables(stopDisposable);
            }
        }

        private void NotifyWorkflowChangedOnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs currentWorkflowChangingEventArgs)
        {
            this.BlockInteractionAndUnsubscribeFromTriggers();
        }

        private void StartTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            this.BlockInteractionAndUnsubscribeFromTriggers();
        }

        /// <summary>
        /// Removing both handlers first keeps a later trigger or workflow change from calling
        /// BlockInteraction a second time for the same start.
        /// </summary>
        private void BlockInteractionAndUnsubscribeFromTriggers()
        {
            _startTrigger.Triggered -= this.StartTriggerOnTriggered;
            _notifyWorkflowChanged.CurrentWorkflowChanging -= this.NotifyWorkflowChangedOnCurrentWorkflowChanging;

            // block interaction when this workflow is "done"
            _interactionController.BlockInteraction();
        }
    }
}
