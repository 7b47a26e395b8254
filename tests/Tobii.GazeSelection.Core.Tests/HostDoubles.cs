namespace Tobii.GazeSelection.Core.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.Application;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.StateMachine;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>What the host program hands the kernel: interaction control, restart and taskbar visibility.</summary>
    public class HostDouble : IInteractionController, IRestartable, ITaskbarVisibilityMonitor
    {
        public event EventHandler<TaskbarVisibilityEventArgs> TaskbarVisibilityChangeRequested;

        public event EventHandler<TaskbarVisibilityEventArgs> TaskbarVisibilityChanged;

        public bool IsVisible { get; set; }

        public void BlockInteraction()
        {
        }

        public void UnblockInteraction()
        {
        }

        public void Restart(string message)
        {
        }

        public void RequestTaskbarVisibilityChange(bool isVisible)
        {
        }
    }

    /// <summary>A workflow step that records its entry and succeeds when told to.</summary>
    public class StepPartial : IPartialWorkflow
    {
        private readonly StepTrigger _success = new StepTrigger();

        public StepPartial(string name, List<string> entered)
        {
            StartState = new DelegateState<object>(name, _ => entered.Add(name));
        }

        public StateBase<object> StartState { get; private set; }

        public void Succeed()
        {
            _success.Fire();
        }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            StartState.AddTransition(new Transition<object>(_success, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        private class StepTrigger : Trigger<object>
        {
            public void Fire()
            {
                OnTriggered(null);
            }
        }
    }

    /// <summary>
    /// Exports a recording step, under its Id, for every part the workflow table names; the
    /// selection methods, tasks and keyboard that export the real parts are not referenced here.
    /// </summary>
    public class WorkflowSteps
    {
        public WorkflowSteps(CompositionContainer container)
        {
            var reader = new WorkflowDefinitionReader();
            var batch = new CompositionBatch();
            foreach (var part in reader.DefinedWorkflowNames.SelectMany(name => reader.GetDefinition(name).WorkflowParts).Distinct())
            {
                var step = new StepPartial(part, Entered);
                Steps[part] = step;
                var metadata = new Dictionary<string, object>
                {
                    { CompositionConstants.ExportTypeIdentityMetadataName, AttributedModelServices.GetTypeIdentity(typeof(IPartialWorkflow)) },
                    { "Id", part }
                };
                batch.AddExport(new Export(new ExportDefinition(AttributedModelServices.GetContractName(typeof(IPartialWorkflow)), metadata), () => step));
            }

            container.Compose(batch);
        }

        public Dictionary<string, StepPartial> Steps { get; } = new Dictionary<string, StepPartial>();

        public List<string> Entered { get; } = new List<string>();
    }
}
