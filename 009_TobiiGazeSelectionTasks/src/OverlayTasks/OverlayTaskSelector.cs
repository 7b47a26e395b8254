/*
 * Runs one overlay task, chosen by where the pointer went down, as a step of a gaze selection
 * state machine, and reports the result as a success or failure trigger. Entering StartState with
 * a DiuPoint asks the geometry mapping for the task at that point, subscribes to the task's
 * completion and abort events, and then starts it. Completion fires the success trigger. An abort,
 * a missing task, leaving the area, or the close-down dwell fires the failure trigger. A workflow
 * change cancels the running task without firing either trigger. The only shared state is the
 * current task, which is cleared whenever a task ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    [Export(typeof (IPartialWorkflow))]
    [ExportMetadata("Id", "OverlayTaskSelector")]
    public class OverlayTaskSelector : DisposableBase, IPartialWorkflow
    {
        private readonly IOverlayTaskGeometryMapping _mapping;
        private readonly INotifyWorkflowChanged _notifyWorkflowChanged;
        private readonly ICoordinateProvider _coordinateProvider;
        /// <summary>
        /// Failure trigger for the outgoing transition: a composite of the manual failure, an area
        /// coordinate trigger built from the injected providers, and the located close-down dwell
        /// trigger.
        /// </summary>
        private readonly ITrigger _fail;
        private readonly ManualTrigger _manualFail;
        private readonly ManualTrigger _success;
        /// <summary>
        /// Non-null only from a successful mapping lookup until the completion, abort, workflow
        /// change or re-entry that ends the task.
        /// </summary>
        private IOverlayTask _currentSelectedTask;

        [ImportingConstructor]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        public OverlayTaskSelector(IOverlayTaskGeometryMapping mapping,
            INotifyWorkflowChanged notifyWorkflowChanged,
            ICoordinateProvider coordinateProvider,
            IDisplayAreaProvider areaProvider, 
            ITriggerLocator triggerLocator)
        {
            _mapping = mapping;
            _notifyWorkflowChanged = notifyWorkflowChanged;
            _coordinateProvider = coordinateProvider;

            StartState = new DelegateState<object>("OverlayTaskSelector.StartState", OnEnterStartState);
            var dwell = triggerLocator.Locate(TriggerType.CloseDownDwellTrigger);
            // Trigger the fail state once some things has happened so the gaze cursor is back to normal again:
            // 1. We moved outside the editor
            // 2. We get mouse input
            // 3. We dwelled on an area outside of the editor
            this._manualFail = new ManualTrigger();
            this._fail = new CompositeTrigger(new List<ITrigger>()
            { this._manualFail, 
                new AreaCoordinateTrigger(coordinateProvider, areaProvider), dwell
            });
            this._success = new ManualTrigger();
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // Success and failure transitions both start at StartState, so the owner must chain
            // them before the state is entered.
            StartState.AddTransition(new Transition<object>(_success, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            StartState.AddTransition(new Transition<object>(_fail, failureState));
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // The injected coordinate provider and mapping are disposed here, so this instance
                // treats them as its own and they must not be shared with something that outlives
                // it.
                _coordinateProvider.Dispose();
                _mapping.Dispose();
            }
            base.Dispose(disposeManaged);
        }

        private void OnEnterStartState(object obj)
        {
            // A task left over from an earlier visit is cancelled and detached, so re-entering the
            // start state does not run two tasks or subscribe its handlers twice.
            if (_currentSelectedTask != null)
            {
                UnsubscribeFromEvents();
                this._currentSelectedTask.CancelTask();
                this._currentSelectedTask = null;
            }

            DiuPoint downPoint;
            const string exceptionText = "Invalid type provided as parameter to the start state of OverlayTaskSelector, expected DiuPoint.";
            try
            {
                // The start state expects its entry argument to be a DiuPoint; any other type is
                // logged and the InvalidCastException is rethrown, so entry fails instead of
                // running a task.
                downPoint = (DiuPoint)obj;
            }
            catch (InvalidCastException e)
            {
                Log.Error(exceptionText, e);
                throw;
            }

            this._currentSelectedTask = _mapping.GetMappedTask(downPoint);
            if (this._currentSelectedTask == null)
            {
                // No task is mapped at this point, so the step fails at once and no events are
                // subscribed.
                this._manualFail.Trigger(new Nil());
                return;
            }

            //If the task is of the snap or close app type, we pass the point that was pressed to it
            var snapOrCloseApp = _currentSelectedTask as SnapOrCloseAppTask;
            if (null != snapOrCloseApp)
            {
                snapOrCloseApp.PointToGrabAt = downPoint;
            }

            // Handlers are attached before PerformTask because a task such as RecentAppsTask calls
            // OnOverlayTaskCompleted inside PerformTask itself; subscribing afterwards would miss
            // that result.
            SubscribeToEvents();
            this._currentSelectedTask.PerformTask();
        }

        private void OverlayTaskAbortedHandler(object sender, OverlayTaskAbortedEventArgs e)
        {
            UnsubscribeFromEvents();
            // The task is cleared before the trigger fires, so a transition that re-enters
            // StartState does not cancel the task that has just ended.
            this._currentSelectedTask = null;
            this._manualFail.Trigger(new Nil());
        }

        private void OverlayTaskCompletedHandler(object sender, OverlayTaskCompletedEventArgs e)
        {
            UnsubscribeFromEvents();
            this._currentSelectedTask = null;
            this._success.Trigger(new Nil());
        }

        private void CurrentWorkflowChangingHandler(object sender, CurrentWorkflowChangingEventArgs e)
        {
            // A workflow change cancels the running task but fires neither trigger, so the state
            // machine makes no transition from here.
            if (this._currentSelectedTask != null)
            {
                UnsubscribeFromEvents();
                this._currentSelectedTask.CancelTask();
                this._currentSelectedTask = null;
            }
        }

        private void SubscribeToEvents()
        {
            if (null != _currentSelectedTask)
            {
                this._notifyWorkflowChanged.CurrentWorkflowChanging += CurrentWorkflowChangingHandler;
                this._currentSelectedTask.OverlayTaskCompleted += OverlayTaskCompletedHandler;
                this._currentSelectedTask.OverlayTaskAborted += OverlayTaskAbortedHandler;
            }
        }

        private void UnsubscribeFromEvents()
        {
            // Must run while _currentSelectedTask still refers to the task, because the handlers
            // are removed from that instance; every caller unsubscribes before nulling the field.
            if (null != _currentSelectedTask)
            {
                this._notifyWorkflowChanged.CurrentWorkflowChanging -= CurrentWorkflowChangingHandler;
                this._currentSelectedTask.OverlayTaskCompleted -= OverlayTaskCompletedHandler;
                this._currentSelectedTask.OverlayTaskAborted -= OverlayTaskAbortedHandler;
            }
        }
    }
}
