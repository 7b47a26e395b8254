/*
 * Builds a two-step gaze selection workflow that runs in one of three modes, chosen from settings
 * once at construction: pure zoom, pure direct selection, or a mixed switch mode. In mixed mode,
 * holding the switch past a timeout zooms and releasing it first selects directly. Zoom steps are
 * driven by firing the two manual triggers that are handed to the base class as its start and stop
 * triggers, from handlers on located triggers. Handlers are subscribed when the start state is
 * entered and each removes itself after firing once. All of them are removed on success, on
 * failure and when a selection completes.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.DirectSelection;
using Tobii.GazeSelection.SelectionMethods.Zoom.Exports;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Nil = Tobii.GazeSelection.StateMachine.Nil;

namespace Tobii.GazeSelection.SelectionMethods
{
    /// <summary>
    /// The NonShared policy makes MEF create a new instance for each import, and the Id metadata
    /// names this partial among the exported IPartialWorkflow parts.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (IPartialWorkflow))]
    [ExportMetadata("Id", "StandardDualZoomOrDualDirectSelectionPartial")]
    public class StandardDualZoomOrDualDirectSelectionPartial : DualZoomPartialBase
    {
        /// <summary>
        /// The mode is chosen once in the constructor and fixed for the instance's lifetime; it
        /// decides which triggers are located and which handlers StartStateActions subscribes.
        /// </summary>
        private enum WorkflowType
        {
            PureZoom,
            PureDirectSelection,
            Mixed,
        }

        private readonly StandardDualZoomOrDualDirectSelectionPartial.WorkflowType _workflowType;
        private readonly ITriggerLocator _triggerLocator;

        /// <summary>
        /// This is only set in Mixed mode, where it fires on switch release and moves to the direct
        /// selection start state carrying the data set in StartStateActions.
        /// </summary>
        private readonly ExplicitDataTransition<object> _startDirectSelectionAveragingTransition;
        /// <summary>
        /// This stays null in PureZoom; in the other modes its success and failure continuations
        /// are chained alongside the zoom path's.
        /// </summary>
        private readonly DualDirectSelectionPartial _directSelectionWorkflow;

        private readonly ITrigger _startSelectionTrigger;
        private readonly ITrigger _completeSelectionTrigger;

        /// <summary>
        /// These are only located in PureZoom, where the dwell timer end starts the second zoom and
        /// BeginTimer stops it.
        /// </summary>
        private readonly ITrigger _standardSecondZoomStartTrigger;
        private readonly ITrigger _standardSecondZoomStopTrigger;
        /// <summary>
        /// This is not readonly because in Mixed mode it is located only when a switch press begins
        /// a selection, and it stays null until then.
        /// </summary>
        private ITrigger _chooseZoomTrigger;

        /// <summary>
        /// The flag is set on switch release so that a start-selection event arriving afterwards
        /// does not arm the zoom timeout; it is cleared on each start-state entry.
        /// </summary>
        private bool _selectionCompleted;

        /// <summary>
        /// The two new ManualTriggers become the base's start and stop triggers, exposed below as
        /// StartTrigger and StopTrigger; the located BeginTrigger and BeginTimer are passed through
        /// as the base's other triggers.
        /// </summary>
        [ImportingConstructor]
        public StandardDualZoomOrDualDirectSelectionPartial(
            [Import("StandardZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            ISettingsStore settingsStore,
            ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator,
            IDisplayAreaProvider areaProvider,
            INotifyWorkflowChanged workflowChangeNotifier)
            : base(zoomSelectionMethod, coordinateProvider, settingsStore, areaProvider, new ManualTrigger(),
                new ManualTrigger(), triggerLocator.Locate(TriggerType.BeginTrigger),
                triggerLocator.Locate(TriggerType.BeginTimer), workflowChangeNotifier)
        {
            _triggerLocator = triggerLocator;

            // Zoom is kept whenever bypass is off or a confirmation button is shown. For example,
            // bypass on with no confirmation gives Mixed when the activation method is Switch, and
            // PureDirectSelection for any other method.
            if (!settingsStore.GetValueOrDefault(GazeSelectionSettings.BypassZoom) ||
                zoomSelectionMethod.ShowConfirmationButton)
            {
                _workflowType = WorkflowType.PureZoom;
            }
            else if (settingsStore.GetValueOrDefault(GazeSelectionSettings.ActivationMethod) !=
                     ActivationMethod.Switch)
            {
                _workflowType = WorkflowType.PureDirectSelection;
            }
            else
            {
                _workflowType = WorkflowType.Mixed;
            }

            switch (_workflowType)
            {
                case WorkflowType.PureZoom:
                    _standardSecondZoomStartTrigger = _triggerLocator.Locate(TriggerType.TimerEndDwellTrigger);
                    _standardSecondZoomStopTrigger = _triggerLocator.Locate(TriggerType.BeginTimer);
                    break;

                case WorkflowType.PureDirectSelection:
                    _directSelectionWorkflow = new DualDirectSelectionPartial(settingsStore, coordinateProvider,
                        triggerLocator, areaProvider, workflowChangeNotifier, false);

                    // From here on, StartState refers to the direct selection partial's state, so
                    // anything that reads StartState later gets that state.
                    StartState = _directSelectionWorkflow.StartState;
                    break;
                case WorkflowType.Mixed:
                    _startSelectionTrigger = _triggerLocator.Locate(TriggerType.CloseDownTrigger);
                    _completeSelectionTrigger = _triggerLocator.Locate(TriggerType.BasicSwitchReleaseTrigger);

                    _directSelectionWorkflow = new DualDirectSelectionPartial(settingsStore, coordinateProvider,
                        triggerLocator, areaProvider, workflowChangeNotifier, true);

                    // The transition is added to the zoom start state, so releasing the switch
                    // while in that state leaves for direct selection.
                    _startDirectSelectionAveragingTransition =
                        new ExplicitDataTransition<object>(_completeSelectionTrigger, _directSelectionWorkflow.StartState);

                    StartState.AddTransition(_startDirectSelectionAveragingTransition);

                    break;
            }
        }

        /// <summary>
        /// The cast holds because the constructor passes ManualTrigger instances as the base's
        /// start and stop triggers; these properties hide the base ones so that Trigger can be
        /// called.
        /// </summary>
        protected ManualTrigger StartTrigger
        {
            get { return base.StartTrigger as ManualTrigger; }
        }

        protected ManualTrigger StopTrigger
        {
            get { return base.StopTrigger as ManualTrigger; }
        }

        /// <summary>
        /// The point is captured from the start-selection trigger's data and used later when the
        /// zoom timeout fires.
        /// </summary>
        protected DiuPoint StartZoomPoint { get; private set; }

        /// <summary>
        /// Both the zoom path and the direct selection path must end in the same next state, so the
        /// continuation is forwarded to the inner partial when one exists.
        /// </summary>
        public override void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            base.ChainContinuationOnSuccess(nextState);

            if (_directSelectionWorkflow != null)
            {
                _directSelectionWorkflow.ChainContinuationOnSuccess(nextState);
            }
        }

        /// <summary>
        /// Failure is forwarded to the inner partial in the same way, so either path fails into the
        /// same state.
        /// </summary>
        public override void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            base.ChainContinuationOnFailure(failureState);

            if (_directSelectionWorkflow != null)
            {
                _directSelectionWorkflow.ChainContinuationOnFailure(failureState);
            }
        }

        protected override void StartStateActions(DiuPoint point)
        {
            base.StartStateActions(point);

            // The flag is reset on every entry so that a release from a previous selection does
            // not block this one.
            _selectionCompleted = false;

            switch (_workflowType)
            {
                // Reset is only called on triggers that implement IResettableTrigger; others are
                // subscribed as they are.
                case WorkflowType.PureZoom:
                    (_standardSecondZoomStartTrigger as IResettableTrigger)?.Reset();

                    _standardSecondZoomStartTrigger.Triggered += StandardSecondZoomStartTriggerOnTriggered;
                    break;

                case WorkflowType.PureDirectSelection:
                case WorkflowType.Mixed:
                    _startSelectionTrigger.Triggered += StartSelectionTriggerOnTriggered;
                    _completeSelectionTrigger.Triggered += CompleteSelectionTriggerOnTriggered;

                    // The averaging transition is given FirstPoint from the base class as its
                    // data, refreshed on each entry.
                    _startDirectSelectionAveragingTransition.Data = FirstPoint;

                    break;
            }
        }

        /// <summary>
        /// Handlers are removed so that later events from the located triggers no longer reach this
        /// instance.
        /// </summary>
        protected override void FailedActions()
        {
            base.FailedActions();
            UnsubscribeFromAllTriggers();
        }

        protected override void SuccessActions(object points)
        {
            base.SuccessActions(points);
            UnsubscribeFromAllTriggers();
        }

        /// <summary>
        /// This runs once per start-state entry: it fires the manual start trigger and only then
        /// listens for the stop trigger, so a BeginTimer event before the zoom starts cannot stop
        /// it.
        /// </summary>
        private void StandardSecondZoomStartTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            _standardSecondZoomStartTrigger.Triggered -= StandardSecondZoomStartTriggerOnTriggered;

            // The cast expects typed event data; any other TriggeredEventArgs throws
            // InvalidCastException.
            StartTrigger.Trigger(((TriggeredEventArgs<object>) triggeredEventArgs).Data);

            _standardSecondZoomStopTrigger.Triggered += StandardSecondZoomStopTriggerOnTriggered;
        }

        /// <summary>
        /// This fires the manual stop trigger once, with the event's data.
        /// </summary>
        private void StandardSecondZoomStopTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            _standardSecondZoomStopTrigger.Triggered -= StandardSecondZoomStopTriggerOnTriggered;

            StopTrigger.Trigger(((TriggeredEventArgs<object>) triggeredEventArgs).Data);
        }

        /// <summary>
        /// A switch press records the gaze point, and in Mixed mode it also arms the switch
        /// timeout, whose firing chooses zoom; the press is ignored if the release already came
        /// first.
        /// </summary>
        private void StartSelectionTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            _startSelectionTrigger.Triggered -= StartSelectionTriggerOnTriggered;

            if (!_selectionCompleted)
            {
                if (_workflowType == WorkflowType.Mixed)
                {
                    _chooseZoomTrigger = _triggerLocator.Locate(TriggerType.SwitchTimeoutTimerTrigger);
                    _chooseZoomTrigger.Triggered += ChooseZoomTriggerOnTriggered;
                }

                StartZoomPoint = (DiuPoint)((TriggeredEventArgs<object>)triggeredEventArgs).Data;
            }
        }

        /// <summary>
        /// The timeout was reached while the switch is still held, so the zoom starts at the point
        /// captured on press.
        /// </summary>
        private void ChooseZoomTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            _chooseZoomTrigger.Triggered -= ChooseZoomTriggerOnTriggered;

            StartTrigger.Trigger(StartZoomPoint);
        }

        /// <summary>
        /// A switch release ends the selection: in Mixed mode the pending timeout is disarmed and
        /// the zoom step is stopped with an empty Nil payload, then feedback is cancelled and every
        /// handler is removed.
        /// </summary>
        private void CompleteSelectionTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            _completeSelectionTrigger.Triggered -= CompleteSelectionTriggerOnTriggered;

            _selectionCompleted = true;


            if (_workflowType == WorkflowType.Mixed)
            {
                if (_chooseZoomTrigger != null)
                {
                    _chooseZoomTrigger.Triggered -= ChooseZoomTriggerOnTriggered;
                }

                // Call Stop on zoom step.
                StopTrigger.Trigger(new Nil());
            }

            CancelFeedback();
            UnsubscribeFromAllTriggers();
        }

        /// <summary>
        /// The null checks are needed because each mode locates only some of the triggers, and
        /// _chooseZoomTrigger stays null until a press in Mixed mode.
        /// </summary>
        private void UnsubscribeFromAllTriggers()
        {
            if (_standardSecondZoomStartTrigger != null)
            {
                _standardSecondZoomStartTrigger.Triggered -= StandardSecondZoomStartTriggerOnTriggered;
            }

            if (_standardSecondZoomStopTrigger != null)
            {
                _standardSecondZoomStopTrigger.Triggered -= StandardSecondZoomStopTriggerOnTriggered;
            }

            if (_startSelectionTrigger != null)
            {
                _startSelectionTrigger.Triggered -= StartSelectionTriggerOnTriggered;
            }

            if (_completeSelectionTrigger != null)
            {
                _completeSelectionTrigger.Triggered -= CompleteSelectionTriggerOnTriggered;
            }

            if (_chooseZoomTrigger != null)
            {
                _chooseZoomTrigger.Triggered -= ChooseZoomTriggerOnTriggered;
            }
        }
    }
}
