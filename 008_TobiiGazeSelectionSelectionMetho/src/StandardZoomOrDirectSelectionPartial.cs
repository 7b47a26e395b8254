/*
 * Builds the state-machine fragment that turns a started gaze selection into either a zoomed
 * selection or a direct point selection. It chooses once, in the constructor, from the BypassZoom
 * and ActivationMethod settings and the zoom method's confirmation button. The chosen setup fills
 * StartState and some of the zoom fragment, averaging state and direct selection method.
 * ChainContinuationOnSuccess and ChainContinuationOnFailure then link whichever of these exist to
 * the caller's next states, so they must be called after construction and before the workflow
 * runs. In the mixed setup a begin trigger leads to a strategy state where a switch timeout opens
 * the zoom and a switch release goes to direct selection, while manual zoom start and stop
 * triggers and event subscriptions tie the zoom fragment and the interaction controller to those
 * switch events.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.DirectSelection;
using Tobii.GazeSelection.SelectionMethods.Zoom.Exports;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.SelectionMethods
{
    /// <summary>
    /// NonShared gives each importer its own instance, so the states and event subscriptions built
    /// here are not shared between workflows.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "StandardZoomOrDirectSelectionPartial")]
    public class StandardZoomOrDirectSelectionPartial : DisposableBase, IPartialWorkflow
    {
        private readonly INotifyWorkflowChanged _notifyWorkflowChanged;
        private readonly IInteractionController _interactionController;
        /// <summary>
        /// Switch release trigger, located only in the mixed setup; it is null in the other setups
        /// or if the locator finds none, and the subscribe and unsubscribe paths check for that.
        /// </summary>
        private ITrigger _directSelectionOrZoomTrigger;

        /// <summary>
        /// Set in the pure zoom and mixed setups and null in pure direct selection, which the
        /// chaining methods and Dispose check.
        /// </summary>
        private ZoomPartialWorkflowBase _zoomWorkflow;
        private DirectSelectionMethod _directSelectionMethod;
        /// <summary>
        /// The strategy state exists only in the mixed setup; the averaging state exists in the
        /// pure direct and mixed setups and is where direct selection runs.
        /// </summary>
        private StateBase<DiuPoint> _strategySelectionState;
        private DelegateState _averagingState;

        /// <summary>
        /// Owned here and handed to the single-zoom fragment in the mixed setup, so this class
        /// decides when that zoom opens and closes.
        /// </summary>
        private ManualTrigger _zoomStartTrigger;
        private ManualTrigger _zoomStopTrigger;

        /// <summary>
        /// Carries the gaze point from the strategy state into the zoom fragment; it is assigned
        /// after the state lambdas that use it are created, which works because those lambdas only
        /// run when the states are entered.
        /// </summary>
        private ExplicitDataTransition<object> _zoomTransition;

        /// <summary>
        /// Composition entry point: creates its own DirectSelectionMethod with PointsToAverage
        /// taken from the WeightOfStartPoint setting, then defers to the constructor below.
        /// </summary>
        [ImportingConstructor]
        public StandardZoomOrDirectSelectionPartial([Import("StandardZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            [Import("ResetTrigger")] ManualTrigger resetTrigger, ISettingsStore settingsStore, ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator, INotifyWorkflowChanged notifyWorkflowChanged, IInteractionController interactionController)
            : this(zoomSelectionMethod, new DirectSelectionMethod(coordinateProvider, settingsStore) { PointsToAverage = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint) },
                resetTrigger, settingsStore, triggerLocator, notifyWorkflowChanged, interactionController)
        { }

        /// <summary>
        /// Lets subclasses supply their own direct selection method; exactly one setup method runs,
        /// and each of them sets StartState.
        /// </summary>
        public StandardZoomOrDirectSelectionPartial(ZoomSelectionMethod zoomSelectionMethod, DirectSelectionMethod directSelectionMethod,
            ManualTrigger resetTrigger, ISettingsStore settingsStore, ITriggerLocator triggerLocator, INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController)
        {
            _interactionController = interactionController;
            _notifyWorkflowChanged = notifyWorkflowChanged;

            // ShowConfirmationButton forces zoom even with bypass on; for example BypassZoom true,
            // no confirmation button and ActivationMethod Switch falls through to the mixed setup,
            // while any other activation method gives pure direct selection.
            if (!settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.BypassZoom) || zoomSelectionMethod.ShowConfirmationButton)
            {
                // Pure zoom is executed when bypass is off or confirm button is shown
                SetupPureZoom(zoomSelectionMethod, triggerLocator, settingsStore);
            }
            else if (settingsStore.GetValueOrDefault<ActivationMethod>(GazeSelectionSettings.ActivationMethod) != ActivationMethod.Switch)
            {
                // Pure direct selection is executed when bypass is on and sticky mode is off
                SetupPureDirectSelection(resetTrigger, triggerLocator, directSelectionMethod);
            }
            else
            {
                // Mixed zoom and direct selection is executed when bypass is on and sticky mode is on
                SetupMixedZoomAndDirectSelection(zoomSelectionMethod, resetTrigger, triggerLocator, directSelectionMethod, settingsStore);
            }
        }

        public StateBase<object> StartState { get; private set; }

        /// <summary>
        /// In the mixed setup both branches are linked, so zoom and direct selection reach the same
        /// next state; the direct path passes the SelectionPoint from SelectionDone as transition
        /// data.
        /// </summary>
        public virtual void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            if (_zoomWorkflow != null)
            {
                _zoomWorkflow.ChainContinuationOnSuccess(nextState);
            }

            if (_averagingState != null)
            {
                _averagingState.AddTransition(new Transition<object>(
                    new EventTrigger<SelectionDoneEventArgs, object>(handler => { _directSelectionMethod.SelectionDone += handler; },
                        handler => { _directSelectionMethod.SelectionDone -= handler; }, args => args.SelectionPoint), nextState));
            }
        }

        /// <summary>
        /// Mirrors the success chaining; an aborted direct selection moves to the failure state
        /// with Nil as data.
        /// </summary>
        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            if (_zoomWorkflow != null)
            {
                _zoomWorkflow.ChainContinuationOnFailure(failureState);
            }

            if (_averagingState != null)
            {
                _averagingState.AddTransition(new Transition<object>(
                    new EventTrigger<SelectionAbortedEventArgs, object>(handler => { _directSelectionMethod.SelectionAborted += handler; },
                        handler => { _directSelectionMethod.SelectionAborted -= handler; }, args => new Nil()), failureState));
            }
        }

        /// <summary>
        /// Disposes the zoom fragment when one was built, which happens in the pure zoom and mixed
        /// setups.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _zoomWorkflow?.Dispose();
            }
        }

        private void SetupPureZoom(ZoomSelectionMethod zoomSelectionMethod, ITriggerLocator triggerLocator, ISettingsStore settingsStore)
        {
            // StartState is taken from the zoom fragment, so this partial adds no states of its
            // own in this setup.
            _zoomWorkflow = new StandardZoomPartial(zoomSelectionMethod, triggerLocator, _notifyWorkflowChanged, _interactionController, settingsStore);

            StartState = _zoomWorkflow.StartState;
        }

        private void SetupPureDirectSelection(ManualTrigger resetTrigger, ITriggerLocator triggerLocator, DirectSelectionMethod directSelectionMethod)
        {
            _directSelectionMethod = directSelectionMethod;

            // Entering this state starts the direct selection; it is left only through the
            // transitions added by the chaining methods.
            _averagingState = new DelegateState("StandardZoomOrDirectSelectionPartial.AveragingState", _directSelectionMethod.BeginSelection)
            {
                AllowsCutoff = false
            };

            // The begin trigger drives the move to the averaging state and, when it is also a
            // manual trigger, can be fired from the start state below; if it is not manual, the
            // sticky restart is skipped.
            ITrigger zoomStartTrigger = triggerLocator.Locate(TriggerType.BeginTrigger);
            var manualStartTrigger = zoomStartTrigger as IManualTrigger;

            StartState = new DelegateState<object>("StandardZoomOrDirectSelectionPartial.StartState", obj =>
            {
                // Reset fires first on every entry, before any restart.
                resetTrigger.Trigger(new Nil());
                    //If the tracker state changes, when in sticky mode, the client is triggered to restart zoom, regardless of if the click process is running.
                        if (_notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyMoveCursorWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyMoveCursorWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyLeftClickWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyLeftClickWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyRightClickWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyRightClickWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.StickyDoubleClickWorkflowName ||
                            _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.HighPrecisionStickyDoubleClickWorkflowName)
                        {
                            // Firing the begin trigger from the start state's own entry action
                            // moves straight on to averaging with the same data, so in the listed
                            // sticky workflows selection restarts without waiting for a new begin
                            // event.
                            manualStartTrigger?.Trigger(obj);
                        }
            });

            // Added before the start state can be entered, so the restart fired at entry finds
            // this transition.
            StartState.AddTransition(new Transition(zoomStartTrigger, _averagingState));
        }

        private void SetupMixedZoomAndDirectSelection(ZoomSelectionMethod zoomSelectionMethod, ManualTrigger resetTrigger, ITriggerLocator triggerLocator,
            DirectSelectionMethod directSelectionMethod, ISettingsStore settingsStore)
        {
            // The same switch release trigger is used three times: for the completion handler, for
            // start to averaging, and for strategy selection to averaging.
            _directSelectionOrZoomTrigger = triggerLocator.Locate(TriggerType.BasicSwitchReleaseTrigger);

            StartState = new DelegateState<object>("StandardZoomOrDirectSelectionPartial.StartState", obj =>
            {
                resetTrigger.Trigger(new Nil());

                if (_directSelectionOrZoomTrigger != null)
                {
                    // Subscribed on each entry; BlockInteractionAndUnsubscribeFromTriggers removes
                    // it once the switch is released or the workflow changes.
                    _directSelectionOrZoomTrigger.Triggered += OnCompleteDirectSelectionOrZoomTriggered;
                }

                // The setting is read again at entry rather than relying on the value seen at
                // construction.
                if (settingsStore.GetValueOrDefault<ActivationMethod>(GazeSelectionSettings.ActivationMethod) == ActivationMethod.Switch)
                {
                    //In prolonged sticky mode, the pause and go button should only interact on first long fixation in left or double click and
                    //when the tracker is not lost. When the workflow is about to change it still should not interact.
                    if (_notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.LeftClickWorkflowName ||
                        _notifyWorkflowChanged.CurrentWorkflowName == WorkflowNameDefinitions.DoubleClickWorkflowName)
                    {
                        // Interaction is unblocked only for the left click and double click
                        // workflows, and only then is the workflow-changing handler added, so it
                        // blocks interaction again before a change.
                        _interactionController.UnblockInteraction();
                        _notifyWorkflowChanged.CurrentWorkflowChanging += NotifyWorkflowChangedOnCurrentWorkflowChanging;
                    }
                }
            });

            _zoomStartTrigger = new ManualTrigger();
            _zoomStopTrigger = new ManualTrigger();
            // The zoom fragment opens on the manual start trigger, closes on the manual stop
            // trigger, and also reacts to gaze leaving the desktop.
            _zoomWorkflow = new SingleZoomPartialBase(zoomSelectionMethod, _zoomStartTrigger, _zoomStopTrigger, triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger),
                _notifyWorkflowChanged, _interactionController, settingsStore);

            _strategySelectionState = new DelegateState<DiuPoint>("StandardZoomOrDirectSelectionPartial.StrategySelectionState", point =>
            {
                // Subscribing here and storing the point lets the zoom transition forward this
                // point to the zoom start trigger if the switch timeout fires.
                _zoomTransition.TransitionTriggered += ZoomTransitionOnTransitionTriggered;
                _zoomTransition.Data = point;
            });

            _directSelectionMethod = directSelectionMethod;

            _averagingState = new DelegateState("StandardZoomOrDirectSelectionPartial.AveragingState", () =>
            {
                // Direct selection won, so the pending zoom forward is removed before selection
                // begins.
                _zoomTransition.TransitionTriggered -= ZoomTransitionOnTransitionTriggered;
                _directSelectionMethod.BeginSelection();
            })
            {
                AllowsCutoff = false
            };

            // From the start, a begin event goes to strategy selection, while a switch release
            // without a begin goes straight to averaging.
            StartState.AddTransition(new Transition<DiuPoint>(triggerLocator.Locate(TriggerType.BeginTrigger), _strategySelectionState));
            StartState.AddTransition(new Transition(triggerLocator.Locate(TriggerType.BasicSwitchReleaseTrigger), _averagingState));

            // While in strategy selection, whichever of the switch timeout and the switch release
            // fires first decides between zoom and direct selection.
            _zoomTransition = new ExplicitDataTransition<object>(triggerLocator.Locate(TriggerType.SwitchTimeoutTimerTrigger), _zoomWorkflow.StartState);

            _strategySelectionState.AddTransition(_zoomTransition);
            _strategySelectionState.AddTransition(new Transition(triggerLocator.Locate(TriggerType.BasicSwitchReleaseTrigger), _averagingState));
        }

        //When workflow is changing the interaction is blocked and the triggers are unsubscribed
        private void NotifyWorkflowChangedOnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs currentWorkflowChangingEventArgs)
        {
            BlockInteractionAndUnsubscribeFromTriggers();
        }

        //When the complete right or complete left or complete resize trigger is triggered we need to block interaction
        //unsubscribe from triggers and trigger the zoom stop trigger so the zoom window is closed.
        private void OnCompleteDirectSelectionOrZoomTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            // The same release also drives the transitions to averaging, so this runs on both
            // paths; the stop trigger closes the zoom through the manual trigger passed to the
            // zoom fragment.
            BlockInteractionAndUnsubscribeFromTriggers();

            _zoomStopTrigger.Trigger(new Nil());
        }

        //If the click is completed all triggers should be unsubscribed and interaction should be blocked.
        private void BlockInteractionAndUnsubscribeFromTriggers()
        {
            if (_directSelectionOrZoomTrigger != null)
            {
                _directSelectionOrZoomTrigger.Triggered -= OnCompleteDirectSelectionOrZoomTriggered;
            }

            // Removing a handler that was never added does nothing for .NET events, so this also
            // runs for workflows other than left or double click.
            _notifyWorkflowChanged.CurrentWorkflowChanging -= NotifyWorkflowChangedOnCurrentWorkflowChanging;

            _interactionController.BlockInteraction();
        }

        //When the transition is triggered the zoom start trigger needs to be triggered with the same data.
        //But beforehand the transition triggered needs to be unsubscribed to avoid recursion.
        private void ZoomTransitionOnTransitionTriggered(object sender, TransitionTriggeredEventArgs transitionTriggeredEventArgs)
        {
            _zoomTransition.TransitionTriggered -= ZoomTransitionOnTransitionTriggered;

            // The point stored by the strategy state becomes the zoom start data.
            _zoomStartTrigger.Trigger(_zoomTransition.Data);
        }
    }
}
