using Xunit;

// The settings store is one for the process, and these tests change the activation method.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tobii.GazeSelection.Core.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition.Hosting;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.InputArgument;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.InputMethods;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.InputMethods.GameController;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Tobii.GazeSelection.StateMachine;
    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using ZalreRia.SharedComponents.Localization;
    using ZalreRia.SharedComponents.Utilities;
    using ZalreRia.SharedComponents.Utilities.Mouse;

    public class KernelTests : IDisposable
    {
        private readonly ISettingsStore _settings = SettingsStore.Instance;
        private readonly KeyboardHookDouble _keyboard = new KeyboardHookDouble();
        private readonly GazeSequence _gaze = new GazeSequence();
        private readonly CompositionContainer _container;
        private readonly WorkflowSteps _steps;

        public KernelTests()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Fixation);
            // The trigger parts of the input methods assembly; the whole assemblies also hold WPF
            // types, which MEF cannot scan where PresentationCore is missing (under Mono).
            _container = new CompositionContainer(new TypeCatalog(
                typeof(FixationTrigger), typeof(DwellTrigger), typeof(PointTriggerExports), typeof(InputMethodExports)));
            _steps = new WorkflowSteps(_container);
        }

        public void Dispose()
        {
            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Fixation);
            _settings.StoreValue(GazeSelectionSettings.KeyboardSwitchTriggerEnabled, true);
            _settings.StoreValue(GazeSelectionSettings.DefaultWorkflowForSwitch, string.Empty);
        }

        [Fact]
        public void KernelComposesTheInputMethodTriggersWithItsServicesAndLocatesFixationTriggers()
        {
            var kernel = CreateKernel();

            var begin = kernel.TriggerLocator.Locate(TriggerType.BeginTrigger);

            Assert.IsType<FixationTrigger>(begin);
            Assert.Equal(kernel.DisplayAreaProvider.DiuSize, ((FixationTrigger)begin).DisplayArea);
            Assert.IsType<DwellTrigger>(kernel.TriggerLocator.Locate(TriggerType.TimerEndDwellTrigger));
            Assert.Throws<ArgumentException>(() => kernel.TriggerLocator.Locate(TriggerType.StandardZoomStartTrigger));
        }

        [Fact]
        public void UnderSwitchActivationTheBeginTriggerIsTheSwitchOrKeyPressAtTheGazePoint()
        {
            var kernel = CreateKernel();
            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Switch);

            var begin = kernel.TriggerLocator.Locate(TriggerType.BeginTrigger);
            var points = new List<DiuPoint>();
            begin.Triggered += (sender, e) => points.Add((DiuPoint)e.Data);

            Assert.IsType<CompositeTrigger>(begin);
            _gaze.Look(0.5, 0.5, 300);
            Assert.Empty(points);
            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            _gaze.Look(0.5, 0.5, 30);

            Assert.Single(points);
            Assert.InRange(points[0].X, kernel.DisplayAreaProvider.DiuLeft + 0.4 * kernel.DisplayAreaProvider.DiuWidth, kernel.DisplayAreaProvider.DiuLeft + 0.6 * kernel.DisplayAreaProvider.DiuWidth);
            Assert.InRange(points[0].Y, kernel.DisplayAreaProvider.DiuTop + 0.4 * kernel.DisplayAreaProvider.DiuHeight, kernel.DisplayAreaProvider.DiuTop + 0.6 * kernel.DisplayAreaProvider.DiuHeight);
        }

        [Fact]
        public void WithTheKeyboardSwitchOffTheKeyDoesNotBegin()
        {
            _settings.StoreValue(GazeSelectionSettings.KeyboardSwitchTriggerEnabled, false);
            var kernel = CreateKernel();
            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Switch);
            var count = 0;
            kernel.TriggerLocator.Locate(TriggerType.BeginTrigger).Triggered += (sender, e) => count++;

            _gaze.Look(0.5, 0.5, 300);
            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            _gaze.Look(0.5, 0.5, 30);

            Assert.Equal(0, count);
        }

        [Fact]
        public void UnderSwitchActivationAFinishedWorkflowRevertsToTheDefaultOneAndStartsItOrToIdleWithoutOne()
        {
            var kernel = CreateKernel();
            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Switch);

            // With no default workflow set, as on a fresh install, it reverts to idle.
            kernel.TrySetWorkflow(WorkflowNameDefinitions.ShortcutsEmptyWorkflowName);
            kernel.ExecuteWorkflow();
            _steps.Steps["EmptyPartial"].Succeed();
            Assert.Equal(kernel.IdleWorkflowName, kernel.WorkflowChangeNotifier.CurrentWorkflowName);

            _settings.StoreValue(GazeSelectionSettings.DefaultWorkflowForSwitch, WorkflowNameDefinitions.ShortcutsWorkflowName);
            kernel.TrySetWorkflow(WorkflowNameDefinitions.ShortcutsEmptyWorkflowName);
            kernel.ExecuteWorkflow();
            _steps.Steps["EmptyPartial"].Succeed();

            Assert.Equal(new[] { "EmptyPartial", "EmptyPartial", "ShortcutsPartial" }, _steps.Entered);
        }

        [Fact]
        public void KernelRunsANamedWorkflowStepByStepAndThenFallsBackToIdle()
        {
            var kernel = CreateKernel();
            var workflows = new List<string>();
            kernel.WorkflowChangeNotifier.CurrentWorkflowChanged += (sender, e) => workflows.Add(e.WorkflowName);

            Assert.True(kernel.TrySetWorkflow(WorkflowNameDefinitions.ShortcutsUponFixationWorkflowName));
            kernel.ExecuteWorkflow();
            _steps.Steps["ShortcutsFixationPartial"].Succeed();
            _steps.Steps["ShortcutsPartial"].Succeed();

            Assert.Equal(new[] { "ShortcutsFixationPartial", "ShortcutsPartial" }, _steps.Entered);
            Assert.Equal(new[] { WorkflowNameDefinitions.ShortcutsUponFixationWorkflowName, kernel.IdleWorkflowName }, workflows);
        }

        [Fact]
        public void WorkflowLocatorCachesWorkflowsUntilTheActivationMethodChangesAndRejectsUnknownNames()
        {
            var locator = new WorkflowLocator(new CompositionFacade(_container), _settings,
                new Workflow(WorkflowNameDefinitions.IdleWorkflowName, new StateBase("IdleState")), new DelegateState<object>("Default", _ => { }));

            var workflow = locator.Locate(WorkflowNameDefinitions.LeftClickWorkflowName);
            Assert.Equal(WorkflowNameDefinitions.LeftClickWorkflowName, workflow.Name);
            Assert.Same(workflow, locator.Locate(WorkflowNameDefinitions.LeftClickWorkflowName));

            _settings.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Switch);
            Assert.NotSame(workflow, locator.Locate(WorkflowNameDefinitions.LeftClickWorkflowName));

            Assert.Contains(WorkflowNameDefinitions.IdleWorkflowName, locator.LoadedWorkflows);
            Assert.Throws<ArgumentException>(() => locator.Locate("NoSuchWorkflow"));
        }

        [Fact]
        public void StickyWorkflowStaysWhenDoneWhileANonStickyOneFallsBack()
        {
            var kernel = CreateKernel();
            var workflows = new List<string>();
            kernel.WorkflowChangeNotifier.CurrentWorkflowChanged += (sender, e) => workflows.Add(e.WorkflowName);

            kernel.TrySetWorkflow(WorkflowNameDefinitions.StickyMoveCursorWorkflowName);
            kernel.ExecuteWorkflow();
            _steps.Steps["AutoHideTaskbarWithOffsetPartial"].Succeed();
            _steps.Steps["MoveCursorPartial"].Succeed();

            Assert.Equal(new[] { "AutoHideTaskbarWithOffsetPartial", "MoveCursorPartial", "AutoHideTaskbarWithOffsetPartial" }, _steps.Entered);
            Assert.Equal(new[] { WorkflowNameDefinitions.StickyMoveCursorWorkflowName }, workflows);
        }

        private Kernel CreateKernel()
        {
            var host = new HostDouble();
            var mouse = new MouseHookDouble();
            var hooks = new TecSuiteHooksWrapper(mouse, _keyboard, new MouseMovementController(mouse, TimeSpan.FromSeconds(1)), null);
            return new Kernel(Dispatcher.CurrentDispatcher, new InputArgumentsReader("KernelTests"), new LocalizedResourceManager(), _settings,
                new CompositionFacade(_container), _gaze, new InputMethodFactory(_settings), new DisplayPlaneProvider(470, 300), hooks,
                new PrimaryScreenProvider(), host, host, host, false);
        }
    }
}
