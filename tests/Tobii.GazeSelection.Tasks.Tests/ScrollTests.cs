namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.Selection;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.StateMachine;
    using Tobii.GazeSelection.Tasks.Scroll;
    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using Xunit;

    public class ScrollTests
    {
        [WpfFact]
        public void GazeOutsideTheDeadZoneScrollsThatWayFasterTheFartherItIsAndTurnsOnlyThroughTheDeadZone()
        {
            var mouse = new RecordingUserInteraction();
            var gaze = new Coordinates();
            var area = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>()).Kernel.DisplayAreaProvider;
            var scroll = new ScrollMethod(gaze, mouse, area, new DiuRect(400, 400, 200, 200), new DiuRect(0, 0, 2000, 2000));
            scroll.StartScrolling(new DiuPoint(500, 500));

            Assert.Equal("scroll 1 vertical", LookAt(gaze, mouse, 500, 300));
            Assert.Equal("scroll 3 vertical", LookAt(gaze, mouse, 500, 200));
            gaze.LookAt(500, 500);
            Assert.Equal("scroll 26 horizontal", LookAt(gaze, mouse, 800, 500));
            // Below the dead zone while scrolling sideways: the direction stays horizontal.
            Assert.Equal("scroll 0 horizontal", LookAt(gaze, mouse, 500, 800));

            scroll.StopScrolling();
            Assert.False(mouse.IsScrollMode);
        }

        private static string LookAt(Coordinates gaze, RecordingUserInteraction mouse, double x, double y)
        {
            var count = mouse.Calls.Count;
            gaze.LookAt(x, y);
            SpinWait.SpinUntil(() => mouse.Calls.Count > count, TimeSpan.FromSeconds(2));
            return mouse.Calls[count];
        }

        private class Coordinates : ICoordinateProvider
        {
            public event EventHandler<CoordinateChangedEventArgs> CoordinateChanged;

            public TimestampedCoordinate LastCoordinate { get; private set; }

            public void LookAt(double x, double y)
            {
                CoordinateChanged?.Invoke(this, new CoordinateChangedEventArgs(x, y, DateTime.UtcNow));
            }

            public void Enable()
            {
            }

            public void Disable()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
