namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Common.Feedback;
    using Tobii.GazeSelection.Common.InputArgument;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.Core.Tests;
    using Tobii.GazeSelection.InputMethods;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Tobii.GazeSelection.InputMethods.GameController;
    using ZalreRia.SharedComponents.Utilities;
    using Tobii.GazeSelection.SelectionMethods.Zoom.Exports;
    using Tobii.GazeSelection.StateMachine;
    using ZalreRia.SharedComponents.Localization;
    using ZalreRia.SharedComponents.Utilities.Mouse;

    /// <summary>
    /// A kernel, by default over switch activation (F12 at the gaze point), whose workflow table is
    /// filled with the real parts a test names and with recording steps for the others; every
    /// workflow gets new parts, as the NonShared exports give them.
    /// </summary>
    public class TaskWorkflows : ExportProvider
    {
        private readonly Dictionary<string, Func<Kernel, IPartialWorkflow>> _parts;
        private readonly string[] _ids;

        public TaskWorkflows(Dictionary<string, Func<Kernel, IPartialWorkflow>> parts)
            : this(parts, ActivationMethod.Switch, gaze => new EmptyActivationFeedbackProvider())
        {
        }

        /// <summary>
        /// A kernel over the activation method, handed the activation feedback provider made over
        /// its gaze; the trigger parts named are added to the switch ones.
        /// </summary>
        public TaskWorkflows(Dictionary<string, Func<Kernel, IPartialWorkflow>> parts, ActivationMethod activationMethod,
            Func<IGazeDataProvider, IActivationFeedbackProvider> activationFeedback, params Type[] triggerParts)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            _parts = parts;
            var reader = new WorkflowDefinitionReader();
            _ids = reader.DefinedWorkflowNames.SelectMany(name => reader.GetDefinition(name).WorkflowParts).Distinct().ToArray();

            SettingsStore.Instance.StoreValue(GazeSelectionSettings.ActivationMethod, activationMethod);
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.BypassZoom, true);
            var container = new CompositionContainer(new TypeCatalog(new[] { typeof(PointTriggerExports), typeof(BasicSwitchTriggerExports), typeof(InputMethodExports), typeof(PhysicalMouseClickTrigger), typeof(ApplicationShutdownTrigger) }.Concat(triggerParts)), this);
            var mouse = new MouseHookDouble();
            var host = new HostDouble();
            var hooks = new TecSuiteHooksWrapper(mouse, Keyboard, new MouseMovementController(mouse, TimeSpan.FromSeconds(1)), null);
            Kernel = new Kernel(Dispatcher.CurrentDispatcher, new InputArgumentsReader("TaskWorkflows"), new LocalizedResourceManager(), SettingsStore.Instance,
                new CompositionFacade(container), Gaze, new InputMethodFactory(SettingsStore.Instance), new DisplayPlaneProvider(470, 300), hooks,
                new PrimaryScreenProvider(), activationFeedback(Gaze), host, host, host, false, null);
        }

        public Kernel Kernel { get; }

        public GazeSequence Gaze { get; } = new GazeSequence();

        public KeyboardHookDouble Keyboard { get; } = new KeyboardHookDouble();

        /// <summary>The data each recording step was entered with, by part Id.</summary>
        public Dictionary<string, List<object>> Entered { get; } = new Dictionary<string, List<object>>();

        public void Run(string workflowName)
        {
            Kernel.TrySetWorkflow(workflowName);
            Kernel.ExecuteWorkflow();
        }

        /// <summary>Looks at the normalized point and presses and releases the switch key there.</summary>
        public void SelectAt(double x, double y)
        {
            Gaze.Look(x, y, 300);
            Keyboard.Press(System.Windows.Input.Key.F12, KeyMessage.KeyDown);
            Gaze.Look(x, y, 90);
            Keyboard.Press(System.Windows.Input.Key.F12, KeyMessage.KeyUp);
            Gaze.Look(x, y, 600);
        }

        protected override IEnumerable<Export> GetExportsCore(ImportDefinition definition, AtomicComposition atomicComposition)
        {
            // The switch timeout after which a held switch zooms; it never runs out here.
            if (definition.ContractName == "SwitchTimeoutTimerTrigger")
            {
                return new[] { new Export(new ExportDefinition(definition.ContractName, new Dictionary<string, object>()), () => new ManualTrigger()) };
            }

            if (definition.ContractName != typeof(IPartialWorkflow).FullName)
            {
                return Enumerable.Empty<Export>();
            }

            return _ids.Select(id => new Export(
                new ExportDefinition(definition.ContractName, new Dictionary<string, object> { { "Id", id } }),
                () => _parts.ContainsKey(id) ? _parts[id](Kernel) : new RecordingStep(id, Entered)));
        }

        /// <summary>A workflow step that records the data it is entered with and succeeds with it.</summary>
        private class RecordingStep : IPartialWorkflow
        {
            private readonly ManualTrigger<object> _success = new ManualTrigger<object>();

            public RecordingStep(string id, Dictionary<string, List<object>> entered)
            {
                StartState = new DelegateState<object>(id, data =>
                {
                    if (!entered.ContainsKey(id))
                    {
                        entered[id] = new List<object>();
                    }

                    entered[id].Add(data);
                    _success.Trigger(data);
                });
            }

            public StateBase<object> StartState { get; private set; }

            public void ChainContinuationOnSuccess(StateBase<object> nextState)
            {
                StartState.AddTransition(new Transition<object>(_success, nextState));
            }

            public void ChainContinuationOnFailure(StateBase<object> failureState)
            {
            }
        }
    }
}
