/*
 * Wraps GazeScroll as a partial workflow that a state machine can plug in by id. The start state
 * receives a DiuPoint and starts scrolling there. From then on, either a composite end trigger or
 * the scroll's own fail-to-start trigger moves it to one of two intermediate states. Each
 * intermediate state stops scrolling and fires its own private trigger with the last smoothed gaze
 * coordinate. The chained continuations listen for that trigger, so ChainContinuationOnSuccess and
 * ChainContinuationOnFailure must be called for the workflow to lead anywhere after scrolling
 * ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.Scroll
{
    /// <summary>
    /// The gaze scroll workflow
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "GazeScrollPartial")]
    public class GazeScrollPartialWorkflow : DisposableBase, IPartialWorkflow
    {
        /// <summary>
        /// Holds the smoothing decorator built in the constructor, not the provider passed in. This
        /// class therefore owns it and disposes it.
        /// </summary>
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly GazeScroll _gazeScroll;
        /// <summary>
        /// Private triggers fired by the intermediate states; only the transitions added by the
        /// ChainContinuation methods listen to them.
        /// </summary>
        private readonly ManualTrigger<object> _intermediateSuccessTrigger;
        private readonly ManualTrigger<object> _intermediateFailureTrigger;
        /// <summary>
        /// Fired when the current workflow is changing, so scrolling also ends through the success
        /// path in that case.
        /// </summary>
        private readonly ManualTrigger _manualGotoEndTrigger;
        private readonly INotifyWorkflowChanged _workflowChangeNotifier;

        [ImportingConstructor]        
        public GazeScrollPartialWorkflow(
            ICoordinateProvider coordinateProvider,
            ISettingsStore settingsStore,
            ITriggerLocator triggerLocator,
            IDateTimeProvider dateTimeProvider,
            IDisplayAreaProvider areaProvider,
            INotifyWorkflowChanged workflowChangeNotifier)
        {
            if (coordinateProvider == null)
            {
                throw new ArgumentNullException("coordinateProvider");
            }

            if (settingsStore == null)
            {
                throw new ArgumentNullException("settingsStore");
            }

            if (triggerLocator == null)
            {
                throw new ArgumentNullException("triggerLocator");
            }

            if (dateTimeProvider == null)
            {
                throw new ArgumentNullException("dateTimeProvider");
            }

            if (areaProvider == null)
            {
                throw new ArgumentNullException("areaProvider");
            }

            // One smoothed provider feeds GazeScroll, the area trigger and StopGazeScrolling's
            // LastCoordinate, so all three see the same filtered gaze.
            this._coordinateProvider = new ExponentialSmoothingFilterDecorator(
                coordinateProvider)
                {
                    Alpha = 0.3D
                };

            this._intermediateFailureTrigger = new ManualTrigger<object>();
            this._intermediateSuccessTrigger = new ManualTrigger<object>();

            this._gazeScroll = new GazeScroll(this._coordinateProvider, areaProvider, settingsStore)
            {
                ScrollOverlaySize = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.FeedbackOverlaySizeInPixels)
            };

            var failStartTrigger = this._gazeScroll.FailToStartTrigger;

            // The switch trigger acts as a back trigger and is one of the ways to end scrolling.
            var backTrigger = triggerLocator.Locate(TriggerType.SwitchTrigger);

            this._workflowChangeNotifier = workflowChangeNotifier;
            workflowChangeNotifier.CurrentWorkflowChanging += CurrentWorkflowChangingHandler;

            this._manualGotoEndTrigger = new ManualTrigger();

            var triggers = new List<ITrigger>
                {
                    this._manualGotoEndTrigger,
                    new AreaCoordinateTrigger(this._coordinateProvider, areaProvider),
                    backTrigger
                };

            // The close-down dwell trigger only joins the end triggers when activation is by
            // fixation.
            if (settingsStore.GetValueOrDefault<ActivationMethod>(GazeSelectionSettings.ActivationMethod) ==
                ActivationMethod.Fixation)
            {
                triggers.Add(triggerLocator.Locate(TriggerType.CloseDownDwellTrigger));
            }

            // Fires when any of the listed triggers fires, ending scrolling on the success path.
            var intermediateSuccessTrigger = new CompositeTrigger(triggers);

            StartState = new DelegateState<object>(
                "GazeScrollPartialWorkflow.StartState", 
                obj =>
                    {
                        // The start state's input must be a DiuPoint; any other object makes this
                        // cast throw.
                        var diuPoint = (DiuPoint)obj;
                        this._gazeScroll.StartScrolling(diuPoint);
                    });

            this.IntermediateSuccessState = new DelegateState(
                "GazeScrollPartialWorkflow.IntermediateSuccessState", 
                () => this.StopGazeScrolling(this._intermediateSuccessTrigger))
                {
                    AllowsCutoff = false
                };

            this.IntermediateFailureState = new DelegateState(
                "GazeScrollPartialWorkflow.IntermediateFailureState",
                () => this.StopGazeScrolling(this._intermediateFailureTrigger));

            this.StartState.AddTransition(
                new Transition(
                    intermediateSuccessTrigger,
                    this.IntermediateSuccessState));

            // GazeScroll fires this trigger when it cannot get the window bounds or set the
            // foreground window at the start point.
            this.StartState.AddTransition(
                new Transition(
                    failStartTrigger,
                    this.IntermediateFailureState));
        }

        public StateBase<object> StartState { get; private set; }

        private StateBase IntermediateSuccessState { get; set; }

        private StateBase IntermediateFailureState { get; set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            this.IntermediateSuccessState.AddTransition(new Transition<object>(this._intermediateSuccessTrigger, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            this.IntermediateFailureState.AddTransition(new Transition<object>(this._intermediateFailureTrigger, failureState));
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                this._workflowChangeNotifier.CurrentWorkflowChanging -= CurrentWorkflowChangingHandler;
                ((IDisposable)this._coordinateProvider).Dispose();
                this._gazeScroll.Dispose();
            }

            base.Dispose(disposeManaged);
        }

        private void StopGazeScrolling(ManualTrigger<object> trigger)
        {
            this._gazeScroll.StopScrolling();
            // Scrolling is stopped before the continuation is triggered, so the next state starts
            // with the overlay already closed.
            trigger.Trigger(this._coordinateProvider.LastCoordinate);
        }

        private void CurrentWorkflowChangingHandler(object sender, CurrentWorkflowChangingEventArgs e)
        {
            this._manualGotoEndTrigger.Trigger(new Nil());
        }
    }
}
