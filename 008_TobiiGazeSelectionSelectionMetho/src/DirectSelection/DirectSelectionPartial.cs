/*
 * Wraps direct selection as a pluggable workflow step exported to MEF, one new instance per
 * import. The start state does nothing, and the close-down trigger moves it to an averaging state
 * whose entry starts a DirectSelectionMethod. The caller then links that state onward.
 * SelectionDone carries the averaged point to the success state, and SelectionAborted carries an
 * empty Nil value to the failure state.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.DirectSelection
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "DirectSelectionPartial")]
    public class DirectSelectionPartial : IPartialWorkflow
    {
        private readonly DirectSelectionMethod _directSelectionMethod;
        private readonly DelegateState _averagingState;
        private readonly StateBase<object> _startState = new DelegateState<object>("DirectSelectionPartial.StartState", obj => { });


        [ImportingConstructor]
        public DirectSelectionPartial(ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator)
        {
            // The number of gaze samples averaged comes from the WeightOfStartPoint setting; this
            // overload also builds a click marker from the settings store.
            _directSelectionMethod = new DirectSelectionMethod(coordinateProvider, settingsStore)
            {
                PointsToAverage = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint)
            };

            _averagingState = new DelegateState("DirectSelectionalPartial.AveragingState", _directSelectionMethod.BeginSelection)
            {
                AllowsCutoff = false
            };

            _startState.AddTransition(new Transition(triggerLocator.Locate(TriggerType.CloseDownTrigger), _averagingState));
        }


        /// <summary>
        /// Lets a subclass supply its own preconfigured DirectSelectionMethod, for instance one
        /// without a click marker; the states and transitions are wired exactly as in the public
        /// constructor.
        /// </summary>
        protected DirectSelectionPartial(ITriggerLocator triggerLocator, DirectSelectionMethod directSelectionMethod)
        {
            _directSelectionMethod = directSelectionMethod;

            _averagingState = new DelegateState("DirectSelectionalPartial.AveragingState", _directSelectionMethod.BeginSelection)
            {
                AllowsCutoff = false
            };

            _startState.AddTransition(new Transition(triggerLocator.Locate(TriggerType.CloseDownTrigger), _averagingState));
        }


        public StateBase<object> StartState
        {
            get { return _startState; }
        }


        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // The trigger attaches and detaches its handler through these two delegates and passes
            // the selection point on as the next state's input.
            var trigger = new EventTrigger<SelectionDoneEventArgs, object>(
                handler => _directSelectionMethod.SelectionDone += handler,
                handler => _directSelectionMethod.SelectionDone -= handler,
                args => args.SelectionPoint);

            _averagingState.AddTransition(new Transition<object>(trigger, nextState));
        }


        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            var trigger = new EventTrigger<SelectionAbortedEventArgs, object>(
                handler => _directSelectionMethod.SelectionAborted += handler,
                handler => _directSelectionMethod.SelectionAborted -= handler,
                args => new Nil());

            _averagingState.AddTransition(new Transition<object>(trigger, failureState));
        }
    }
}
