namespace Tobii.GazeSelection.StateMachine.Tests
{
    using System;
    using System.Collections.Generic;
    using Xunit;

    public class FiringTrigger<T> : Trigger<T>
    {
        public int Listeners { get { return this.TriggeredListeners(); } }

        public void Fire(T data)
        {
            this.OnTriggered(data);
        }

        private int TriggeredListeners()
        {
            var field = typeof(Trigger<T>).GetField("Triggered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var handler = (Delegate)field.GetValue(this);
            return handler == null ? 0 : handler.GetInvocationList().Length;
        }
    }

    /// <summary>A partial of one state that succeeds or fails on its own trigger.</summary>
    public class StepPartial : IPartialWorkflow, IDisposable
    {
        private readonly FiringTrigger<object> _success = new FiringTrigger<object>();
        private readonly FiringTrigger<object> _failure = new FiringTrigger<object>();

        public StepPartial(string name, List<string> entered)
        {
            this.StartState = new DelegateState<object>(name, _ => entered.Add(name));
        }

        public StateBase<object> StartState { get; private set; }

        public int Disposals { get; private set; }

        public void Succeed() { this._success.Fire(null); }

        public void Fail() { this._failure.Fire(null); }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            this.StartState.AddTransition(new Transition<object>(this._success, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            this.StartState.AddTransition(new Transition<object>(this._failure, failureState));
        }

        public void Dispose() { this.Disposals++; }
    }

    public class WorkflowTests
    {
        [Fact]
        public void BuiltWorkflowMovesFromStateToStateAsTriggersFireAndReportsTheChange()
        {
            var entered = new List<string>();
            var first = new StepPartial("first", entered);
            var second = new StepPartial("second", entered);
            var builder = new WorkflowBuilder();
            builder.EnqueuePartial(first);
            builder.EnqueuePartial(second);
            var machine = new CoreStateMachine();
            var reports = new List<string>();
            machine.CurrentWorkflowChanging += (s, e) => reports.Add("changing " + e.OldWorkflowName + "->" + e.NewWorkflowName);
            machine.CurrentWorkflowChanged += (s, e) => reports.Add("changed " + e.WorkflowName);
            machine.WorkflowExecuted += (s, e) => reports.Add("executed " + e.ExecutedWorkflow);

            Assert.True(machine.TrySetWorkflow(builder.BuildWorkflow("click")));
            machine.ExecuteWorkflow();
            first.Succeed();
            Assert.Same(second.StartState, machine.CurrentState);
            second.Succeed();

            Assert.Equal(new[] { "first", "second", "first" }, entered);
            Assert.Equal(new[] { "changing ->click", "changed click", "executed click" }, reports);
        }

        [Fact]
        public void FailureLeadsToTheFailureStateAndStaleTriggersAreIgnored()
        {
            var entered = new List<string>();
            var first = new StepPartial("first", entered);
            var second = new StepPartial("second", entered);
            var builder = new WorkflowBuilder();
            builder.EnqueuePartial(first);
            builder.EnqueuePartial(second);
            var success = new DelegateState<object>("done", _ => entered.Add("done"));
            var failure = new DelegateState<object>("failed", _ => entered.Add("failed"));
            var machine = new CoreStateMachine();
            machine.TrySetWorkflow(builder.BuildWorkflow("w", success, failure));
            machine.ExecuteWorkflow();
            machine.ExecuteWorkflow();

            first.Succeed();
            first.Fail();
            second.Fail();

            Assert.Equal(new[] { "first", "second", "failed" }, entered);
            Assert.Same(failure, machine.CurrentState);
        }

        [Fact]
        public void StateThatRefusesCutoffKeepsItsWorkflow()
        {
            var state = new DelegateState("busy", () => { }) { AllowsCutoff = false };
            var machine = new CoreStateMachine();
            machine.TrySetWorkflow(new Workflow("busy", state));
            machine.ExecuteWorkflow();

            Assert.False(machine.TrySetWorkflow(new Workflow("other", new DelegateState(() => { }))));
            Assert.Equal("busy", machine.CurrentWorkflowName);
            Assert.Throws<ArgumentNullException>(() => machine.TrySetWorkflow(null));
        }

        [Fact]
        public void TransitionsCarryConvertedOrExplicitData()
        {
            var trigger = new FiringTrigger<int>();
            var received = new List<object>();
            var start = new DelegateState("start", () => { });
            var converted = new DelegateState<string>(s => received.Add(s));
            start.AddTransition(new Transition<int, string>(trigger, converted, i => "#" + i));
            var machine = new CoreStateMachine();
            machine.TrySetWorkflow(new Workflow("w", start));
            machine.ExecuteWorkflow();
            trigger.Fire(7);

            var explicitStart = new DelegateState(() => { });
            var target = new DelegateState<int>(i => received.Add(i));
            var explicitTransition = new ExplicitDataTransition<int>(new TriggerConverter<int>(trigger), target) { Data = 42 };
            explicitStart.AddTransition(explicitTransition);
            machine.TrySetWorkflow(new Workflow("x", explicitStart));
            machine.ExecuteWorkflow();
            trigger.Fire(1);

            Assert.Equal(new object[] { "#7", 42 }, received);
        }

        [Fact]
        public void ConvertersHookTheirSourceOnlyWhileListenedTo()
        {
            var source = new FiringTrigger<int>();
            var nil = new TriggerConverter<int>(source);
            var typed = new TriggerConverter<int, string>(source, i => i.ToString());
            object nilData = null;
            object typedData = null;
            EventHandler<TriggeredEventArgs> onNil = (s, e) => nilData = e.Data;
            EventHandler<TriggeredEventArgs> onTyped = (s, e) => typedData = e.Data;

            nil.Triggered += onNil;
            typed.Triggered += onTyped;
            source.Fire(3);
            Assert.IsType<Nil>(nilData);
            Assert.Equal("3", typedData);
            Assert.Equal(2, source.Listeners);

            nil.Triggered -= onNil;
            typed.Triggered -= onTyped;
            Assert.Equal(0, source.Listeners);
            Assert.Throws<ArgumentNullException>(() => new TriggerConverter<int, string>(source, null));
        }

        [Fact]
        public void TypedTransitionRejectsDataOfAnotherType()
        {
            var trigger = new FiringTrigger<object>();
            var start = new DelegateState(() => { });
            start.AddTransition(new Transition<int>(trigger, new DelegateState<int>(i => { })));
            var machine = new CoreStateMachine();
            machine.TrySetWorkflow(new Workflow("w", start));
            machine.ExecuteWorkflow();

            Assert.Throws<InvalidCastException>(() => trigger.Fire("not a number"));
            Assert.Same(start, machine.CurrentState);
        }

        [Fact]
        public void SharedPartialsAreDisposedWithTheirLastWorkflow()
        {
            var partial = new StepPartial("p", new List<string>());
            var builder = new WorkflowBuilder();
            builder.EnqueuePartial(partial);
            var first = (IDisposable)builder.BuildWorkflow("a");
            var second = (IDisposable)builder.BuildWorkflow("b");

            first.Dispose();
            Assert.Equal(0, partial.Disposals);
            second.Dispose();
            Assert.Equal(1, partial.Disposals);
        }

        [Fact]
        public void AWorkflowDisposedTwiceLeavesItsSharedPartialsToTheOthers()
        {
            var partial = new StepPartial("p", new List<string>());
            var builder = new WorkflowBuilder();
            builder.EnqueuePartial(partial);
            var first = (IDisposable)builder.BuildWorkflow("a");
            builder.BuildWorkflow("b");

            first.Dispose();
            first.Dispose();

            Assert.Equal(0, partial.Disposals);
        }

        [Fact]
        public void InvalidWorkflowsAreRefused()
        {
            Assert.Throws<InvalidOperationException>(() => new WorkflowBuilder().BuildWorkflow("empty"));
            Assert.Throws<ArgumentNullException>(() => new Workflow(null, new StateBase()));
            Assert.Throws<ArgumentException>(() => new Workflow(string.Empty, new StateBase()));
            Assert.Throws<ArgumentNullException>(() => new Workflow<int>("w", null));
            Assert.Throws<ArgumentNullException>(() => new DelegateState((Action)null));
        }
    }
}
