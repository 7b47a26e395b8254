namespace Tobii.GazeSelection.Startup.Model
{
    using System.Collections.Generic;
    using Tobii.GazeSelection.StateMachine;

    /// <summary>
    /// Returns the taskbar to the idle task when gaze coordinates stop coming (the user looked
    /// away), unless the current workflow is exempt or already idle.
    /// </summary>
    public class CoordinateStarvationWorkflowSwitcher
    {
        private readonly TaskbarModel _model;
        private readonly INotifyWorkflowChanged _workflowChangeNotifier;
        private readonly HashSet<string> _exemptWorkflows = new HashSet<string>();

        public CoordinateStarvationWorkflowSwitcher(TaskbarModel model, INotifyWorkflowChanged workflowChangeNotifier, ITrigger starvationTrigger)
        {
            _model = model;
            _workflowChangeNotifier = workflowChangeNotifier;
            starvationTrigger.Triggered += OnStarvation;
        }

        public void ExemptWorkflowFromSwitcher(IEnumerable<string> workflowNames)
        {
            _exemptWorkflows.UnionWith(workflowNames);
        }

        private void OnStarvation(object sender, TriggeredEventArgs e)
        {
            var current = _workflowChangeNotifier.CurrentWorkflowName;
            if (current == _model.IdleWorkflowName || _exemptWorkflows.Contains(current))
            {
                return;
            }

            _model.SetCurrentTask(_model.IdleWorkflowName);
        }
    }
}
