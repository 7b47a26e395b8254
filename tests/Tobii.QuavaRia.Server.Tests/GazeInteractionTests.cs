using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Moq;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public class GazeInteractionTests
    {
        private const ulong SampleIntervalMs = 30;
        private static readonly IErrorReportingService Log = new Mock<IErrorReportingService>().Object;

        private static GazeDataEventArgs Sample(ulong timeMs, double x, double y, bool eyesFound = true)
        {
            var validity = eyesFound ? EyeValidity.Valid : EyeValidity.EyeMissing;
            var gaze = new Point(x, y);
            var eye = new Point(0.5, 0.5);
            return new GazeDataEventArgs(new GazeDataItem(timeMs * 1000, gaze, gaze, eye, eye, 3, 3, 600, 600,
                validity, validity, Eye.left, Log, false));
        }

        /// <summary>
        /// Feeds gaze samples (normalized) through the windows control filters into the fixation
        /// detector the server uses for dwell.
        /// </summary>
        private static List<FixationEndEventArgs> Fixations(IEnumerable<Point> gaze, out int started)
        {
            var filters = EyeTrackingFilterSetFactory.Create("WindowsControl", new ScreenFilterContext());
            var detector = new FixationDetector(1200);
            var ended = new List<FixationEndEventArgs>();
            var startCount = 0;
            detector.FixationStarted += (s, e) => startCount++;
            detector.FixationEnded += (s, e) => ended.Add(e);
            filters.Coordinate += (s, e) => detector.Update(e.CoordinateItem.Point, e.CoordinateItem.Timestamp);

            ulong time = 0;
            foreach (var point in gaze)
            {
                filters.OnNewGazeData(null, Sample(time, point.X, point.Y));
                time += SampleIntervalMs;
            }

            started = startCount;
            return ended;
        }

        [Fact]
        public void SteadyGaze_ThroughTheFilters_BecomesAFixationCompletedAfterTheDwellTime()
        {
            var random = new Random(7);
            var gaze = Enumerable.Range(0, 70).Select(i => new Point(0.5 + (random.NextDouble() - 0.5) * 0.004, 0.3 + (random.NextDouble() - 0.5) * 0.004));

            int started;
            var ended = Fixations(gaze, out started);

            Assert.Equal(1, started);
            var completed = Assert.Single(ended, e => e.FixationCompleted);
            Assert.InRange(completed.CoordinateItem.Point.X, 480, 520);
            Assert.InRange(completed.CoordinateItem.Point.Y, 280, 320);
        }

        /// <summary>
        /// TecServer lets gaze drive interaction as InteractionMethod.Gaze. ServerFacade switches the
        /// Windows Control filter, whose points and fixations reach mouse control, on only for
        /// InteractionArea, and MouseControl moves and clicks only for Dwell.
        /// </summary>
        [Fact]
        public void GazeDrivenInteraction_IsTheMethodWindowsControlTakesGazeFor()
        {
            Assert.Equal(InteractionMethod.InteractionArea, InteractionMethod.Gaze);
            Assert.Equal(InteractionMethod.Dwell, InteractionMethod.Gaze);
        }

        [Fact]
        public void GazeJumpingBetweenTargets_NeverCompletesAFixation()
        {
            // 300 ms on each of two targets far apart in turn, for 3.6 s: each stay is shorter than the 1.2 s dwell.
            var gaze = Enumerable.Range(0, 120).Select(i => (i / 10) % 2 == 0 ? new Point(0.2, 0.2) : new Point(0.8, 0.8));

            int started;
            var ended = Fixations(gaze, out started);

            Assert.DoesNotContain(ended, e => e.FixationCompleted);
        }

        [Fact]
        public void TimestampsGoingBack_ResetTheDetectorWithoutAFixation()
        {
            var detector = new FixationDetector(300);
            var ended = new List<FixationEndEventArgs>();
            detector.FixationEnded += (s, e) => ended.Add(e);

            for (ulong t = 0; t < 200; t += SampleIntervalMs)
            {
                detector.Update(new Point(500, 500), t * 1000);
            }
            for (ulong t = 0; t < 200; t += SampleIntervalMs)
            {
                detector.Update(new Point(500, 500), t * 1000);
            }

            Assert.DoesNotContain(ended, e => e.FixationCompleted);
        }

        [Fact]
        public void TrackingLostDuringAFixation_EndsItWithoutACoordinate()
        {
            var detector = new FixationDetector(1200);
            int started = 0;
            var ended = new List<FixationEndEventArgs>();
            detector.FixationStarted += (s, e) => started++;
            detector.FixationEnded += (s, e) => ended.Add(e);

            // 600 ms of steady gaze starts a fixation; the next sample comes after a second without data.
            for (ulong t = 0; t <= 600; t += SampleIntervalMs)
            {
                detector.Update(new Point(500, 500), t * 1000);
            }
            detector.Update(new Point(500, 500), 1600 * 1000);

            Assert.Equal(1, started);
            Assert.False(Assert.Single(ended).FixationCompleted);
        }

        [Fact]
        public void SteadyGazeOfBothEyes_WeightedAverage_IsThePointBetweenThem()
        {
            IGazeDataItem item = null;
            for (ulong t = 0; t < 12; t++)
            {
                item = new GazeDataItem(t * 30000, new Point(0.25, 0.5), new Point(0.75, 0.5), new Point(0.5, 0.5), new Point(0.5, 0.5),
                    3, 3, 600, 600, EyeValidity.Valid, EyeValidity.Valid, Eye.left, Log, true);
            }

            Assert.Equal(0.5, item.ScreenGazePoint.X, 6);
            Assert.Equal(0.5, item.ScreenGazePoint.Y, 6);
        }

        /// <summary>
        /// Eyes open, closed for closedMs, open again, through the server's blink detection set.
        /// </summary>
        private static List<BlinkEventArgs> Blinks(ulong closedMs)
        {
            var filters = EyeTrackingFilterSetFactory.Create("BlinkDetection", new ScreenFilterContext());
            var detector = (FilterGToGBBlinkDetector)filters.Filters.First(f => f is FilterGToGBBlinkDetector);
            var blinks = new List<BlinkEventArgs>();
            detector.Blink += (s, e) => blinks.Add(e);

            ulong time = 0;
            for (; time < 300; time += SampleIntervalMs)
            {
                filters.OnNewGazeData(null, Sample(time, 0.5, 0.5));
            }
            for (ulong end = time + closedMs; time < end; time += SampleIntervalMs)
            {
                filters.OnNewGazeData(null, Sample(time, 0.5, 0.5, eyesFound: false));
            }
            for (ulong end = time + 300; time < end; time += SampleIntervalMs)
            {
                filters.OnNewGazeData(null, Sample(time, 0.5, 0.5));
            }

            return blinks;
        }

        [Fact]
        public void BothEyesClosedForABlink_IsDetectedAsABlinkOfBothEyes()
        {
            var blink = Assert.Single(Blinks(400));
            Assert.Equal(Eye.Both, blink.Eye);
        }

        [Theory]
        [InlineData(120)]
        [InlineData(1200)]
        public void EyesClosedTooShortOrTooLong_IsNoBlink(ulong closedMs)
        {
            Assert.Empty(Blinks(closedMs));
        }
    }
}
