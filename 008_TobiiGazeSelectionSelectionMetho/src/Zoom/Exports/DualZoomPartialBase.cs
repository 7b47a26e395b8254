namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using Common;
    using Common.DisplayAreaHandling;
    using Common.Selection;
    using Common.Settings;
    using Common.Triggers;
    using Models;
    using StateMachine;
    using Views;
    using ViewModels;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    /// <summary>Abstracts the zoom workflow partial.</summary>
    public class DualZoomPartialBase : ZoomPartialWorkflowBase
    {
        /// <summary>
        /// Fired when the workflow changes, so the start state leaves via the failure transition
        /// instead of staying open.
        /// </summary>
        private readonly ManualTrigger _manualGotoEndTrigger;
        private readonly ZoomFeedbackViewModel _feedbackViewModel;
        private ZoomFeedback _feedbackWindow;

        /// <summary>Initializes a new instance of the <see cref="DualZoomPartialBase" /> class.</summary>
        /// <param name="zoomSelectionMethod">The zoom-capable selection method to use.</param>
        /// <param name="coordinateProvider">Provides eye gaze coordinates.</param>
        /// <param name="settingsStore">The settings store used to locate settings for timing and tolerance.</param>
        /// <param name="areaProvider">Provides Display area information for checking if coordinates are on a display.</param>
        /// <param name="startTrigger">Trigger which starts the workflow.</param>
        /// <param name="stopTrigger">Trigger which stops the workflow.</param>
        /// <param name="applicationShutdownTrigger">Trigger which stops the eyetracking controller.</param>
        /// <param name="starvationTrigger">Trigger which depends on the heartbeat</param>
        /// <param name="workflowChangeNotifier">Notifier used to get events when workflow changes.</param>
        protected DualZoomPartialBase(
            ZoomSelectionMethod zoomSelectionMethod,
            ICoordinateProvider coordinateProvider,
            ISettingsStore settingsStore,
            IDisplayAreaProvider areaProvider,
            ITrigger startTrigger,
            ITrigger stopTrigger,
            ITrigger applicationShutdownTrigger,
            ITrigger starvationTrigger,
            INotifyWorkflowChanged workflowChangeNotifier)
            : base(zoomSelectionMethod)
        {
            this.StartTrigger = startTrigger;
            this.StopTrigger = stopTrigger;

            this._feedbackViewModel = new ZoomFeedbackViewModel
            {
                FeedbackHeight = settingsStore.GetValueOrDefault(GazeSelectionSettings.FeedbackOverlaySizeInPixels),
                FeedbackWidth = settingsStore.GetValueOrDefault(GazeSelectionSettings.FeedbackOverlaySizeInPixels)
            };

            // The state may be entered off the GUI thread. Its actions build WPF windows and can
            // be overridden, so all of it is marshalled to the dispatcher. If there is no
            // Application, the actions run inline.
            this.StartState = new DelegateState<object>(
                "DualZoomPartialBase.StartState",
                point =>
                {
                    //// this hack is used because different overrides need to update pretty much everything. So the entire thing is marshalled to the correct thread.
                    if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => StartStateActions((DiuPoint)point)), DispatcherPriority.Send);
                    }
                    else
                    {
                        this.StartStateActions((DiuPoint)point);
                    }
                })
            {
                // Only the start state may be cut off. Failure and success must run to completion
                // so that the feedback window is closed and the event is raised.
                AllowsCutoff = true
            };

            this.FailureState = new DelegateState(
                "DualZoomPartialBase.FailureState",
                () =>
                {
                    if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(this.FailedActions), DispatcherPriority.Send);
                    }
                    else
                    {
                        this.FailedActions();
                    }
                })
            {
                AllowsCutoff = false
            };

            this.SuccessState = new DelegateState<object>(
                "DualZoomPartialBase.SuccessState", 
                points =>
                {
                    if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => this.SuccessActions(points)), DispatcherPriority.Send);
                    }
                    else
                    {
                        this.SuccessActions(points);
                    }
                })
            {
                AllowsCutoff = false
            };

            // subscribe to overall workflow changes
            workflowChangeNotifier.CurrentWorkflowChanging += this.CurrentWorkflowChangingHandler;

            this._manualGotoEndTrigger = new ManualTrigger();
            // Any one of these leads from start to failure: a workflow change, the area coordinate
            // trigger, or the starvation trigger.
            var areaTrigger = new CompositeTrigger(
                new List<ITrigger>
                {
                    _manualGotoEndTrigger,
                    new AreaCoordinateTrigger(coordinateProvider, areaProvider),
                    starvationTrigger
                });
            // Only failure is wired here. The path to success is expected to come from
            // CreatePartialWorkflow.
            this.StartState.AddTransition(new Transition(areaTrigger, this.FailureState));

            // set up the workflow
            this.CreatePartialWorkflow(startTrigger, stopTrigger, applicationShutdownTrigger);

            // add the stop trigger as an disposable if it's a disposable trigger
            var stopDisposable = (object)stopTrigger as IDisposable;
            // Only the stop trigger is handed over for disposal; the start trigger is not.
            if (stopDisposable != null)
            {
                this.AddDisposables(stopDisposable);
            }
        }

        /// <summary>Gets the start trigger.</summary>
        /// <remarks>
        /// Note that this will be transformed into a manual trigger after the construction of the
        /// incoming state machine. A reference to the original has to be kept, to be able to fire
        /// those triggers the first time they are needed (end of dwell time).
        /// </remarks>
        protected virtual ITrigger StartTrigger { get; private set; }

        /// <summary>Gets the stop trigger.</summary>
        /// <remarks>
        /// Note that this will be transformed into a manual trigger after the construction of the
        /// incoming state machine. A reference to the original has to be kept, to be able to fire
        /// those triggers the first time they are needed (end of dwell time).
        /// </remarks>
        protected virtual ITrigger StopTrigger { get; private set; }

        /// <summary>Gets the first selection point.</summary>
        protected DiuPoint FirstPoint { get; private set; }

        /// <summary>Chains the provided state as continuation for success-transitions from the first selection point.</summary>
        /// <param name="nextState">The next state area.</param>
        public override void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // The next state receives a Tuple of FirstPoint and the point carried by Succeeded,
            // for example (first zoom point, second zoom point).
            var transition = new Transition<object>(
                new EventTrigger<SucceededEventArgs, object>(
                    addHandler => this.Succeeded += addHandler,
                    removeHandler => this.Succeeded -= removeHandler,
                    args => new Tuple<DiuPoint, DiuPoint>(this.FirstPoint, (DiuPoint)args.Data)),
                nextState);
            this.SuccessState.AddTransition(transition);
        }

        /// <summary>Creates start actions.</summary>
        /// <param name="point">The selection point.</param>
        protected virtual void StartStateActions(DiuPoint point)
        {
            // The cursor is moved to the first point before the feedback window opens around that
            // same point.
            SetCursorPosition(point);
            this._feedbackViewModel.UpdateFeedbackPosition(point);
            this._feedbackWindow = new ZoomFeedback
            {
                DataContext = this._feedbackViewModel
            };
            this._feedbackWindow.Show();
            this._feedbackWindow.BringToTop();
            // FirstPoint is set last, so ChainContinuationOnSuccess pairs it with the second
            // point.
            this.FirstPoint = point;
        }

        /// <summary>Cleans up after failure.</summary>
        protected virtual void FailedActions()
        {
            this.CancelFeedback();
            this.OnFailed(new FailedEventArgs());
        }

        /// <summary>Cleans up after success.</summary>
        /// <param name="points">
        /// The zoom detection points. A DiuRectangle is used if a span was detected, otherwise a
        /// regular point. 
        /// </param>
        protected virtual void SuccessActions(object points)
        {
            this.CancelFeedback();
            this.OnSucceeded(new SucceededEventArgs(points));
        }

        /// <summary>Closes the feedback window.</summary>
        protected void CancelFeedback()
        {
            // A window that is already closed is not cleared, so a second call closes it again.
            if (this._feedbackWindow != null)
            {
                this._feedbackWindow.Close();
            }
        }

        /// <summary>Sets the cursor position.</summary>
        /// <param name="point">The position.</param>
        private static void SetCursorPosition(DiuPoint point)
        {
            // SetCursorPos takes physical pixels, so the point is converted first.
            var pixelPoint = point.ToPixelPoint();
            NativeMethods.SetCursorPos(pixelPoint.X, pixelPoint.Y);
        }

        private void CurrentWorkflowChangingHandler(object sender, CurrentWorkflowChangingEventArgs e)
        {
            _manualGotoEndTrigger.Trigger(new Nil());
        }
    }
}
