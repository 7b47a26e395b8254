namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Threading;

    using StateMachine;

    /// <summary>
    /// Fires when the application's dispatcher starts shutting down, so a selection in progress
    /// (a zoom) leaves through its failure path instead of waiting for gaze that no longer comes.
    /// </summary>
    [Export(typeof(ITrigger))]
    [ExportMetadata("Id", "ApplicationShutdownTrigger")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ApplicationShutdownTrigger : Trigger<object>
    {
        [ImportingConstructor]
        public ApplicationShutdownTrigger(Dispatcher dispatcher)
        {
            dispatcher.ShutdownStarted += OnShutdownStarted;
        }

        private void OnShutdownStarted(object sender, EventArgs e)
        {
            OnTriggered(new Nil());
        }
    }
}
