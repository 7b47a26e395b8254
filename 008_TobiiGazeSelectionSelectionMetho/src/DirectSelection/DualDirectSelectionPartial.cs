/*
 * Builds a two-point gaze selection step. The start state receives a first point, and the step
 * ends by averaging a second point, so the success state gets both as a tuple. Depending on
 * selectImmediately, the start state either fires its own manual trigger at once, or moves the
 * cursor to the first point, shows a zoom feedback overlay and waits for the close-down trigger.
 * While it waits, a workflow change, the area coordinate trigger or the switch trigger leads to a
 * failure state. That state closes the overlay and raises Failed, which ChainContinuationOnFailure
 * links to the caller's failure state.
 */
using System;
using System.Collections.Generic;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.Zoom.Exports;
using Tobii.GazeSelection.SelectionMethods.Zoom.ViewModels;
using Tobii.GazeSelection.SelectionMethods.Zoom.Views;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.DirectSelection
{
    public class DualDirectSelectionPartial : IPartialWorkflow
    {
        private readonly StateBase<object> _startState;
        private readonly DirectSelectionMethod _directSelectionMethod;
        private readonly DelegateState _averagingState;
        private readonly ITrigger _selectionTrigger;
        private readonly bool _selectImmediately;
        private readonly ManualTrigger _manualGotoEndTrigger;
        private readonly ZoomFeedbackViewModel _feedbackViewModel;
        private ZoomFeedback _feedbackWindow;

        public DualDirectSelectionPartial(ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator, IDisplayAreaProvider areaProvider, INotifyWorkflowChanged workflowChangeNotifier, bool selectImmediately)
        {
            _selectImmediately = selectImmediately;
            // Width and height both read the same setting, so the overlay is square.
            _feedbackViewModel = new ZoomFeedbackViewModel
            {
                FeedbackHeight = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.FeedbackOverlaySizeInPixels),
                FeedbackWidth = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.FeedbackOverlaySizeInPixels)
            };

            // The incoming payload is cast to DiuPoint, so the previous state must pass one; a
            // null or any other value throws.
            _startState = new DelegateState<object>("DualDirectSelectionPartial.StartState", obj => StartStateActions((DiuPoint)obj));

            _directSelectionMethod = new DirectSelectionMethod(coordinateProvider, settingsStore)
            {
                PointsToAverage = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint)
            };

            _averagingState = new DelegateState(
                "DualDirectSelectionPartial.AveragingState",
                () =>
                {
                    // The overlay shown by the start state is closed on entry, before sampling for
                    // the second point begins.
                    CancelFeedback(); 
                    _directSelectionMethod.BeginSelection();
                })
            {
                AllowsCutoff = false
            };

            FailureState = new DelegateState("DualDirectSelectionPartial.FailureState", FailedActions)
            {
                AllowsCutoff = false
            };

            // In immediate mode a manual trigger, fired from StartStateActions, replaces the
            // close-down trigger, so the step advances without waiting for user input.
            _selectionTrigger = _selectImmediately ? (ITrigger)new ManualTrigger() : triggerLocator.Locate(TriggerType.CloseDownTrigger);
            _startState.AddTransition(new Transition(_selectionTrigger, _averagingState));

            var abortInWorkflow = triggerLocator.Locate(TriggerType.SwitchTrigger);
            // Any change of the current workflow fires the manual trigger below, which sends a
            // waiting start state to the failure state.
            workflowChangeNotifier.CurrentWorkflowChanging += CurrentWorkflowChangingHandler;
            _manualGotoEndTrigger = new ManualTrigger();
            var composite = new CompositeTrigger(new List<ITrigger>
            {
                _manualGotoEndTrigger,
                new AreaCoordinateTrigger(coordinateProvider, areaProvider),
                abortInWorkflow
            });

            StartState.AddTransition(new Transition(composite, FailureState));

            // An aborted averaging also goes through the internal failure state, so the overlay is
            // closed and Failed is raised there too.
            _averagingState.AddTransition(new Transition(new EventTrigger<SelectionAbortedEventArgs, object>(
                handler => _directSelectionMethod.SelectionAborted += handler,
                handler => _directSelectionMethod.SelectionAborted -= handler,
                args => new Nil()), FailureState));
        }

        public DualDirectSelectionPartial(ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator, IDisplayAreaProvider areaProvider, INotifyWorkflowChanged workflowChangeNotifier)
          : this(settingsStore, coordinateProvider, triggerLocator, areaProvider, workflowChangeNotifier, false)
        {            
        }

        protected event EventHandler<FailedEventArgs> Failed;


        public StateBase<object> StartState
        {
            get { return _startState; }
        }

        /// <summary>
        /// Recorded on entry to the start state and paired with the averaged point in the success
        /// payload.
        /// </summary>
        protected DiuPoint FirstPoint { get; private set; }
        protected StateBase FailureState { get; set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // Example payload: a first point (300, 400) and an averaged second point (310, 395)
            // reach the next state as a tuple of those two points.
            var trigger = new EventTrigger<SelectionDoneEventArgs, object>(
                handler => _directSelectionMethod.SelectionDone += handler,
                handler => _directSelectionMethod.SelectionDone -= handler,
                args => new Tuple<DiuPoint, DiuPoint>(FirstPoint, args.SelectionPoint));
            _averagingState.AddTransition(new Transition<object>(trigger, nextState));
        }


        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            var failTransition =
                new Transition<object>(new EventTrigger<FailedEventArgs, object>(
                    handler => Failed += handler,
                    handler => Failed -= handler,
                    args => new Nil()), failureState);

            FailureState.AddTransition(failTransition);
        }


        protected void OnFailed(FailedEventArgs e)
        {
            var handler = Failed;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        protected void CancelFeedback()
        {
            if (_feedbackWindow != null)
            {
                // Nulling the field after closing makes repeated calls do nothing.
                _feedbackWindow.Close();
                _feedbackWindow = null;
            }
        }


        private static void SetCursorPosition(DiuPoint point)
        {
            // The point is converted to pixels with ToPixelPoint and truncated to int for the
            // Win32 cursor call, so 120.9 becomes 120.
            PixelPoint pixelPoint = point.ToPixelPoint();
            NativeMethods.SetCursorPos((int)pixelPoint.X, (int)pixelPoint.Y);
        }


        private void StartStateActions(DiuPoint point)
        {
            FirstPoint = point;
            // In immediate mode the selection trigger was created as a ManualTrigger, so the cast
            // holds and the state moves straight on to averaging.
            if (_selectImmediately)
            {
                ((ManualTrigger)_selectionTrigger).Trigger(new Nil());
            }
            else
            {
                // Otherwise the cursor jumps to the first point and a new overlay window appears
                // there; it stays open until averaging or failure closes it.
                SetCursorPosition(FirstPoint);
                _feedbackViewModel.UpdateFeedbackPosition(point);
                _feedbackWindow = new ZoomFeedback { DataContext = _feedbackViewModel };
                _feedbackWindow.Show();
                _feedbackWindow.BringToTop();
            }
        }


        private void FailedActions()
        {
            CancelFeedback();
            // Closing first means the overlay is already gone when Failed moves the workflow to
            // the outer failure state.
            OnFailed(new FailedEventArgs());
        }


        private void CurrentWorkflowChangingHandler(object sender, CurrentWorkflowChangingEventArgs e)
        {
            _manualGotoEndTrigger.Trigger(new Nil());
        }
    }
}
