using Xunit;

// The settings store is one for the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GazeSelection.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.InputArgument;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.Core.Tests;
    using Tobii.GazeSelection.InputMethods;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.InputMethods.GameController;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Tobii.GazeSelection.StateMachine;
    using Tobii.GazeSelection.Startup.Model;
    using Tobii.GazeSelection.Taskbar.Model;
    using ZalreRia.SharedComponents.Localization;
    using ZalreRia.SharedComponents.Utilities.Mouse;

    public class TaskbarModelTests
    {
        private readonly ISettingsStore _settings = SettingsStore.Instance;
        private readonly CompositionContainer _container;
        private readonly WorkflowSteps _steps;
        private readonly Kernel _kernel;
        private readonly TaskbarModel _model;

        public TaskbarModelTests()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Fixation);
            _container = new CompositionContainer(new TypeCatalog(
                typeof(FixationTrigger), typeof(DwellTrigger), typeof(PointTriggerExports), typeof(InputMethodExports)));
            _steps = new WorkflowSteps(_container);
            var host = new HostDouble();
            var mouse = new MouseHookDouble();
            var hooks = new TecSuiteHooksWrapper(mouse, new KeyboardHookDouble(), new MouseMovementController(mouse, TimeSpan.FromSeconds(1)), null);
            _kernel = new Kernel(Dispatcher.CurrentDispatcher, new InputArgumentsReader("TaskbarModelTests"), new LocalizedResourceManager(), _settings,
                new CompositionFacade(_container), new GazeSequence(), new InputMethodFactory(_settings), new DisplayPlaneProvider(470, 300), hooks,
                new PrimaryScreenProvider(), host, host, host, false);
            _model = new TaskbarModel(_kernel, null, _settings);
        }

        private static TaskModel Button(string task)
        {
            return new TaskModel(task, TaskActions.Select, task, TaskActions.Select, task, TaskActions.Select | TaskActions.Perform, TaskActions.None);
        }

        [Fact]
        public void GazeOnATaskButtonSelectsItsWorkflowOnTheKernelAndPerformingRunsIt()
        {
            var leftClick = Button(WorkflowNameDefinitions.LeftClickWorkflowName);
            _model.SetTaskModels(new[] { leftClick, Button(WorkflowNameDefinitions.RightClickWorkflowName) });
            var changes = new List<string>();
            _model.CurrentTaskChanged += (sender, e) => changes.Add(e.TaskName);

            leftClick.TriggerTaskEnterEvent(DateTime.Now);
            _model.RunCurrentTask();

            Assert.Equal(new[] { WorkflowNameDefinitions.LeftClickWorkflowName }, changes);
            Assert.Equal(WorkflowNameDefinitions.LeftClickWorkflowName, _kernel.WorkflowChangeNotifier.CurrentWorkflowName);
            Assert.Equal(new[] { "WiggleMousePositionAction" }, _steps.Entered);
            Assert.Contains(WorkflowNameDefinitions.LeftClickWorkflowName, _model.AvailableTasks);
        }

        [WpfFact]
        public void AFreshSettingsStoreShowsTheTaskbarsTasksAsTheTaskbarFileHasThem()
        {
            _settings.ClearSettingsWithoutNotifyingSettingsChanged();

            var taskbar = TaskbarContentSettings.GetTaskbarViewModel(_model, TaskbarContentSettings.TaskbarFileName, null, null,
                _kernel.DisplayAreaProvider, _kernel.LocalizedResources, _settings);

            Assert.Contains(taskbar.TaskPages.SelectMany(page => page.TaskButtons), button => button.Id == "LeftClick" && button.IsTaskEnabled);

            // Paging on a bar with no pages keeps it without a page.
            var empty = new Tobii.GazeSelection.Taskbar.ViewModels.TaskbarViewModel();
            empty.NextCommand.Execute(null);
            Assert.Null(empty.CurrentPage);
        }

        [Fact]
        public void MouseUseShieldsTheBarFromGazeForAWhile()
        {
            Assert.False(_model.IsGazeDisabled());
            _model.TemporarilyDisableGaze();
            Assert.True(_model.IsGazeDisabled());
        }

        [Fact]
        public void StarvationReturnsARunningTaskToIdleButLeavesExemptOnesAlone()
        {
            var starvation = new ManualTrigger();
            var switcher = new CoordinateStarvationWorkflowSwitcher(_model, _kernel.WorkflowChangeNotifier, starvation);
            switcher.ExemptWorkflowFromSwitcher(new[] { WorkflowNameDefinitions.ScrollWorkflowName });

            _model.SetCurrentTask(WorkflowNameDefinitions.LeftClickWorkflowName);
            starvation.Trigger(null);
            Assert.Equal(_kernel.IdleWorkflowName, _kernel.WorkflowChangeNotifier.CurrentWorkflowName);

            _model.SetCurrentTask(WorkflowNameDefinitions.ScrollWorkflowName);
            starvation.Trigger(null);
            Assert.Equal(WorkflowNameDefinitions.ScrollWorkflowName, _kernel.WorkflowChangeNotifier.CurrentWorkflowName);
        }
    }
}
