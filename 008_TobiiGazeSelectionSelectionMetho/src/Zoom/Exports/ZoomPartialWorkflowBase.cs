/*
 * Builds a state-machine fragment around a ZoomSelectionMethod. Three delegate states wrap the
 * method's BeginSelecting, EndSelecting and AbortSelecting members, and four triggers turn the
 * method's events into transitions. The constructor creates only these states and triggers. A
 * derived class must set StartState, SuccessState and FailureState and then call
 * CreatePartialWorkflow to connect them. Callers attach onward states with the ChainContinuation
 * methods, which listen to the Succeeded and Failed events that derived classes raise through
 * OnSucceeded and OnFailed.
 */
using System;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
	public class ZoomPartialWorkflowBase : SharedDisposablesContainerBase, IPartialWorkflow
	{
		/// <summary>
		/// ZoomSelectionMethod must be assigned before CreateStatesAndTriggers, because that method
		/// binds to its members.
		/// </summary>
		protected ZoomPartialWorkflowBase(ZoomSelectionMethod zoomSelectionMethod)
		{
			ZoomSelectionMethod = zoomSelectionMethod;
			CreateStatesAndTriggers();
		}

		/// <summary>
		/// This stays null until a derived class sets it, and CreatePartialWorkflow dereferences
		/// it.
		/// </summary>
		public StateBase<object> StartState { get; protected set; }
        public DelegateState<DiuPoint> BeginSelectingState { get; private set; }
		public ZoomSelectionMethod ZoomSelectionMethod { get; protected set; }
		/// <summary>
		/// This event is raised only through OnSucceeded; subscribers come from the success
		/// transition's event trigger.
		/// </summary>
		protected event EventHandler<SucceededEventArgs> Succeeded;
		protected event EventHandler<FailedEventArgs> Failed;
		protected StateBase FailureState { get; set; }
		protected StateBase<object> SuccessState { get; set; }
		protected DelegateState EndSelectingState { get; private set; }
		protected DelegateState AbortSelectingState { get; private set; }

		protected Trigger<SelectionAbortedEventArgs> SelectionAbortedTrigger { get; private set; }
		protected Trigger<SelectionDoneEventArgs> SelectionDoneTrigger { get; private set; }
		protected Trigger<SelectionCanceledEventArgs> SelectionCanceledTrigger { get; private set; }
		protected Trigger<SelectionDiscardedEventArgs> SelectionDiscardedTrigger { get; private set; }

		/// <summary>
		/// SuccessState must already be set. The event trigger maps args.Data to the transition's
		/// value, so the payload given to OnSucceeded becomes nextState's input, and each call adds
		/// one more transition.
		/// </summary>
		public virtual void ChainContinuationOnSuccess(StateBase<object> nextState)
		{
            var successTransition = new Transition<object>(
				new EventTrigger<SucceededEventArgs, object>(
					addHandler=>Succeeded+=addHandler,
                    removeHandler=>Succeeded-=removeHandler,
					args => args.Data),
				nextState);
            SuccessState.AddTransition(successTransition);
		}

		/// <summary>
		/// Unlike success, the failure arguments are discarded and a Nil value is passed, so
		/// failureState receives no data about the failure.
		/// </summary>
		public virtual void ChainContinuationOnFailure(StateBase<object> failureState)
		{
			var failureTransition = new Transition<object>(
				new EventTrigger<FailedEventArgs, object>(
					handler => Failed += handler,
					handler => Failed -= handler,
					args => new Nil()),
            failureState);
		    FailureState.AddTransition(failureTransition);
		}

		protected void OnSucceeded(SucceededEventArgs e)
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot cause a null invocation.
			var handler = Succeeded;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected void OnFailed(FailedEventArgs e)
		{
			var handler = Failed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Call this after StartState, SuccessState and FailureState are set, or the AddTransition
		/// calls fail on null states. While selecting, a cancel, abort, discard or shutdown leads
		/// to failure, and the stop trigger moves to the end state.
		/// </summary>
		protected void CreatePartialWorkflow(ITrigger startTrigger, ITrigger stopTrigger, ITrigger applicationShutdownTrigger)
		{
			StartState.AddTransition(new Transition<DiuPoint>(startTrigger, BeginSelectingState));
			BeginSelectingState.AddTransition(new Transition(SelectionCanceledTrigger, FailureState));
			BeginSelectingState.AddTransition(new Transition(SelectionAbortedTrigger, FailureState));
			BeginSelectingState.AddTransition(new Transition(SelectionDiscardedTrigger, FailureState));
			BeginSelectingState.AddTransition(new Transition(applicationShutdownTrigger, FailureState));
			BeginSelectingState.AddTransition(new Transition(stopTrigger, EndSelectingState));
			// The SelectionPoint from the done event becomes the object passed into SuccessState,
			// and from there into any success continuation.
			EndSelectingState.AddTransition(new Transition<SelectionDoneEventArgs, object>(SelectionDoneTrigger, 
                SuccessState, x => x.SelectionPoint));
			EndSelectingState.AddTransition(new Transition(SelectionAbortedTrigger, FailureState));
			EndSelectingState.AddTransition(new Transition(SelectionDiscardedTrigger, FailureState));
			// Only outgoing transitions are added to AbortSelectingState here, and both of them
			// lead to failure.
			AbortSelectingState.AddTransition(new Transition(SelectionAbortedTrigger, FailureState));
			AbortSelectingState.AddTransition(new Transition(SelectionDiscardedTrigger, FailureState));
		}

		private void CreateStatesAndTriggers()
		{
            // The start transition is typed on DiuPoint, so the point produced by the start
            // trigger is the input to BeginSelecting.
            BeginSelectingState = new DelegateState<DiuPoint>("ZoomPartialWorkflowBase.BeginSelectingState", ZoomSelectionMethod.BeginSelecting)
			{
			    AllowsCutoff = false,
			};

			EndSelectingState = new DelegateState("ZoomPartialWorkflowBase.EndSelectingState", ZoomSelectionMethod.EndSelecting)
			{
				AllowsCutoff = false
			};

			AbortSelectingState = new DelegateState("ZoomPartialWorkflowBase.AbortSelectingState", ZoomSelectionMethod.AbortSelecting)
			{
				AllowsCutoff = false,
			};

			// Subscription is passed in as add and remove lambdas, so the event trigger can attach
			// and detach its own handler rather than holding a permanent subscription to the
			// selection method.
			SelectionAbortedTrigger = new EventTrigger<SelectionAbortedEventArgs>(
				handler => ZoomSelectionMethod.SelectionAborted += handler,
				handler => ZoomSelectionMethod.SelectionAborted -= handler);

			SelectionDoneTrigger = new EventTrigger<SelectionDoneEventArgs>(
				handler => ZoomSelectionMethod.SelectionDone += handler,
				handler => ZoomSelectionMethod.SelectionDone -= handler);

			SelectionCanceledTrigger = new EventTrigger<SelectionCanceledEventArgs>(
				handler => ZoomSelectionMethod.SelectionCanceled += handler,
				handler => ZoomSelectionMethod.SelectionCanceled -= handler);

			SelectionDiscardedTrigger = new EventTrigger<SelectionDiscardedEventArgs>(
				handler => ZoomSelectionMethod.SelectionDiscarded += handler,
				handler => ZoomSelectionMethod.SelectionDiscarded -= handler);
		}
	}
}
