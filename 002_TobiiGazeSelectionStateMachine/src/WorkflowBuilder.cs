/*
 * Chains queued partial workflows into one workflow. Each partial's success leads to the next
 * partial's start, every partial's failure leads to a shared failure state, and the last partial's
 * success leads to the given success state. The result is a Workflow<object> that starts at the
 * first partial and owns those partials that are disposable.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class WorkflowBuilder
    {
        private readonly LinkedList<IPartialWorkflow> _partials = new LinkedList<IPartialWorkflow>();

        public void EnqueuePartial(IPartialWorkflow partial)
        {
            this._partials.AddLast(partial);
        }

        public IWorkflow BuildWorkflow(string name)
        {
            if (this._partials.Count == 0)
            {
                throw new System.InvalidOperationException("Can't build workflow without partials.");
            }

            // With no explicit states, both success and failure go back to the first partial's
            // start, so the workflow loops.
            var successState = this._partials.First.Value.StartState;
            return this.BuildWorkflow(name, successState, successState);
        }

        public IWorkflow BuildWorkflow(string name, StateBase<object> successState, StateBase<object> failureState)
        {
            if (this._partials.Count == 0)
            {
                throw new System.InvalidOperationException("Cannot build workflow without partials.");
            }

            var firstPartial = this._partials.First.Value;
            firstPartial.ChainContinuationOnFailure(failureState);
            var prevPartial = firstPartial;

            // Example: partials A, B and C give A success to B, B success to C and C success to
            // successState, while A, B and C all fail to failureState.
            foreach (var partial in this._partials.Skip(1))
            {
                prevPartial.ChainContinuationOnSuccess(partial.StartState);
                partial.ChainContinuationOnFailure(failureState);
                prevPartial = partial;
            }

            prevPartial.ChainContinuationOnSuccess(successState);
            // Disposable partials are registered with the shared reference counts, so disposing
            // the workflow disposes them once no other container holds them; the start data is
            // null.
            return new Workflow<object>(name, firstPartial.StartState, this._partials.OfType<IDisposable>());
        }
    }
}
