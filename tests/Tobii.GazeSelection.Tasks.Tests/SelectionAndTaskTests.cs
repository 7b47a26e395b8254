using Xunit;

// The settings store is one for the process, and these tests change the activation method.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Collections.Generic;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.SelectionMethods;
    using Tobii.GazeSelection.SelectionMethods.DirectSelection;
    using Tobii.GazeSelection.SelectionMethods.Zoom;
    using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
    using Tobii.GazeSelection.StateMachine;
    using Tobii.GazeSelection.Tasks.MouseClicks.Exports;
    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using ZalreRia.SharedComponents.Utilities;

    public class SelectionAndTaskTests
    {
        [Fact]
        public void ScrollWorkflowHandsTheGazePointAveragedAfterTheSwitchPressToTheScroll()
        {
            var workflows = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>
            {
                { "DirectSelectionPartialWithoutClickMarker", k => new DirectSelectionPartialWithoutClickMarker(k.SettingsStore, k.CoordinateProvider, k.TriggerLocator) }
            });

            workflows.Run(WorkflowNameDefinitions.ScrollWorkflowName);
            workflows.Gaze.Look(0.25, 0.75, 600);
            Assert.False(workflows.Entered.ContainsKey("GazeScrollPartial"));
            workflows.SelectAt(0.25, 0.75);

            var area = workflows.Kernel.DisplayAreaProvider;
            var point = (DiuPoint)Assert.Single(workflows.Entered["GazeScrollPartial"]);
            Assert.InRange(point.X, area.DiuLeft + 0.2 * area.DiuWidth, area.DiuLeft + 0.3 * area.DiuWidth);
            Assert.InRange(point.Y, area.DiuTop + 0.7 * area.DiuHeight, area.DiuTop + 0.8 * area.DiuHeight);
        }

        [Fact]
        public void UnderSwitchWithBypassedZoomTheReleaseSelectsWhereTheUserLooksAndAHeldSwitchSelectsNothing()
        {
            var workflows = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>
            {
                { "StandardZoomOrDirectSelectionPartial", SelectionWithoutZoom }
            });

            workflows.Run(WorkflowNameDefinitions.LeftClickWorkflowName);
            workflows.Gaze.Look(0.5, 0.5, 300);
            workflows.Keyboard.Press(System.Windows.Input.Key.F12, KeyMessage.KeyDown);
            workflows.Gaze.Look(0.5, 0.5, 600);
            workflows.Gaze.Look(0.75, 0.25, 600);
            Assert.False(workflows.Entered.ContainsKey("LeftClickAction"));
            workflows.Keyboard.Press(System.Windows.Input.Key.F12, KeyMessage.KeyUp);
            workflows.Gaze.Look(0.75, 0.25, 300);

            var area = workflows.Kernel.DisplayAreaProvider;
            var point = (DiuPoint)Assert.Single(workflows.Entered["LeftClickAction"]);
            Assert.InRange(point.X, area.DiuLeft + 0.7 * area.DiuWidth, area.DiuLeft + 0.8 * area.DiuWidth);
            Assert.InRange(point.Y, area.DiuTop + 0.2 * area.DiuHeight, area.DiuTop + 0.3 * area.DiuHeight);
        }

        [WpfFact]
        public void LeftClickWorkflowClicksWhereTheUserLookedWhenPressingTheSwitch()
        {
            var mouse = new RecordingUserInteraction();
            var workflows = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>
            {
                { "StandardZoomOrDirectSelectionPartial", SelectionWithoutZoom },
                { "LeftClickAction", k => new LeftClickAction(mouse) }
            });

            workflows.Run(WorkflowNameDefinitions.LeftClickWorkflowName);
            workflows.SelectAt(0.5, 0.5);

            var area = workflows.Kernel.DisplayAreaProvider;
            Assert.Equal("click Left", mouse.Calls[1]);
            Assert.InRange(mouse.Positions[0].X, area.DiuLeft + 0.45 * area.DiuWidth, area.DiuLeft + 0.55 * area.DiuWidth);
            Assert.InRange(mouse.Positions[0].Y, area.DiuTop + 0.45 * area.DiuHeight, area.DiuTop + 0.55 * area.DiuHeight);
            Assert.Single(workflows.Entered["AutoHideTaskbarOnlySwitchPartial"]);
        }

        [WpfFact]
        public void RightClickWorkflowRightClicksAtTheSelectedPoint()
        {
            var mouse = new RecordingUserInteraction();
            var workflows = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>
            {
                { "StandardZoomDirectSelectionOrMouseClickPartial", k => new StandardZoomDirectSelectionOrMouseClickPartial(Zoom(k), new ManualTrigger(), k.SettingsStore, k.CoordinateProvider, k.TriggerLocator, k.WorkflowChangeNotifier, k.InteractionController) },
                { "RightClickAction", k => new RightClickAction(mouse) }
            });

            workflows.Run(WorkflowNameDefinitions.RightClickWorkflowName);
            workflows.SelectAt(0.5, 0.5);

            Assert.Equal("click Right", mouse.Calls[mouse.Calls.Count - 1]);
        }

        [WpfFact]
        public void DragDropPressesAtTheFirstSelectedPointGlidesAndReleasesAtTheSecond()
        {
            var mouse = new RecordingUserInteraction();
            var done = new System.Threading.ManualResetEventSlim();
            var drag = new DragDropAction(mouse);
            drag.ChainContinuationOnSuccess(new DelegateState<object>("Dropped", _ => done.Set()));
            drag.ChainContinuationOnFailure(new DelegateState<object>("Failed", _ => { }));
            var machine = new CoreStateMachine();
            machine.TrySetWorkflow(new Workflow<object>("Drag", drag.StartState, new IDisposable[0], Tuple.Create(new DiuPoint(100, 100), new DiuPoint(300, 100))));
            machine.ExecuteWorkflow();

            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "move 100,100", "press Left" }, mouse.Calls.GetRange(0, 2).ToArray());
            Assert.Equal(new[] { "move 300,100", "release Left", "move 300,100", "release Left" }, mouse.Calls.GetRange(mouse.Calls.Count - 4, 4).ToArray());
        }

        [Fact]
        public void ZoomMapsAGazePointInTheMagnifiedViewBackToTheScreenPointUnderIt()
        {
            var corrector = new OffsetCorrector(new Gaze(t => new DiuPoint(700, 500)));

            var selected = corrector.GetCoordinateWithoutCorrection(DateTime.UtcNow, 4, new DiuPoint(500, 300));

            // Magnified four times about (500, 300), the screen point (550, 350) is shown at (700, 500).
            Assert.Equal(550, selected.X, 6);
            Assert.Equal(350, selected.Y, 6);
        }

        [Fact]
        public void ZoomSelectsThePointFirstLookedAtWhileTheGazeFollowsItAsTheViewGrows()
        {
            var start = DateTime.UtcNow;
            var center = new DiuPoint(500, 300);
            // At factor 2 the user looks at (600, 400), which shows the screen point (550, 350); at
            // factor 4 that point is shown at (700, 500), and the gaze has followed it there.
            var corrector = new OffsetCorrector(new Gaze(t => t <= start ? new DiuPoint(600, 400) : new DiuPoint(700, 500)));
            corrector.InitializeCorrection(start, 2);

            var selected = corrector.GetCorrectedCoordinate(start.AddMilliseconds(300), 4, center);

            Assert.Equal(550, selected.X, 6);
            Assert.Equal(350, selected.Y, 6);
        }

        [Fact]
        public void ZoomSelectedAtItsStartingScaleSelectsThePointLookedAt()
        {
            var start = DateTime.UtcNow;
            var corrector = new OffsetCorrector(new Gaze(t => new DiuPoint(600, 400)));
            corrector.InitializeCorrection(start, 1);

            var selected = corrector.GetCorrectedCoordinate(start, 1, new DiuPoint(500, 300));

            Assert.Equal(600, selected.X, 6);
            Assert.Equal(400, selected.Y, 6);
        }

        [Fact]
        public void ZoomStartsOnlyOutsideBlockedAreasAndItsWindowStaysOnTheScreen()
        {
            var area = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>()).Kernel.DisplayAreaProvider;
            var bounds = new ZoomBounds(area) { ZoomWindowSize = new System.Windows.Size(400, 300), BoundsMargin = 20 };
            var left = area.DiuLeft;
            var top = area.DiuTop;
            bounds.AddRestrictedArea("Taskbar", new System.Windows.Rect(left, top, 100, area.DiuHeight));

            Assert.True(bounds.WithinWorkingAreaMargin(new DiuPoint(left + 300, top + 200)));
            Assert.False(bounds.WithinWorkingAreaMargin(new DiuPoint(left + 50, top + 200)));
            // Just outside the screen: beside the taskbar no zoom starts, along the free top edge it does.
            Assert.False(bounds.WithinWorkingAreaMargin(new DiuPoint(left - 10, top + 200)));
            Assert.True(bounds.WithinWorkingAreaMargin(new DiuPoint(left + 300, top - 10)));
            Assert.False(bounds.WithinWorkingAreaMargin(new DiuPoint(left + 300, top - 30)));

            bounds.PlaceZoomWindowBoundsAround(new DiuPoint(left + area.DiuWidth - 10, top + area.DiuHeight - 10));
            Assert.Equal(left + area.DiuWidth - 400, bounds.ZoomWindowBounds.Left, 6);
            Assert.Equal(top + area.DiuHeight - 300, bounds.ZoomWindowBounds.Top, 6);
        }

        private static IPartialWorkflow SelectionWithoutZoom(Kernel kernel)
        {
            return new StandardZoomOrDirectSelectionPartial(Zoom(kernel),
                new DirectSelectionMethod(kernel.CoordinateProvider, (SelectionMethods.ClickMarker.IClickMarker)null) { PointsToAverage = 3 },
                new ManualTrigger(), kernel.SettingsStore, kernel.TriggerLocator, kernel.WorkflowChangeNotifier, kernel.InteractionController);
        }

        /// <summary>The standard zoom with no window; with BypassZoom on, the selections here do not zoom.</summary>
        private static ZoomSelectionMethod Zoom(Kernel kernel)
        {
            var bounds = new ZoomBounds(kernel.DisplayAreaProvider);
            var context = new ZoomContext(new DispatcherTimerRefreshPump(TimeSpan.FromMilliseconds(30)), kernel.CoordinateProvider, bounds,
                new DateTimeProvider(), new ManualTrigger(), kernel.RegionInteractionUiAccessPoint);
            return new ZoomSelectionMethod(context, null, null, false);
        }

        /// <summary>Gaze as a function of time.</summary>
        private class Gaze : ICoordinateInterpolator
        {
            private readonly Func<DateTime, DiuPoint> _at;

            public Gaze(Func<DateTime, DiuPoint> at)
            {
                _at = at;
            }

            public DiuPoint GetInterpolatedPoint(DateTime timestamp)
            {
                return _at(timestamp);
            }
        }
    }
}
