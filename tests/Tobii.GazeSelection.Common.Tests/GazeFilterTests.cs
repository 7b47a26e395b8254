using System;
using System.Collections.Generic;
using System.Windows;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Xunit;

namespace Tobii.GazeSelection.Common.Tests
{
    public class GazeFilterTests
    {
        private static readonly DateTime Start = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        private static List<DiuPoint> Collect(ICoordinateProvider filter)
        {
            var output = new List<DiuPoint>();
            filter.CoordinateChanged += (sender, e) => output.Add(e.Coordinate);
            return output;
        }

        [Fact]
        public void ExponentialSmoothingBlendsEachPointWithThePreviousOutput()
        {
            var source = new FakeCoordinateProvider();
            var filter = new ExponentialSmoothingFilterDecorator(source) { Alpha = 0.5, MedianWindowLength = 0 };
            var output = Collect(filter);

            source.Send(100, 40, Start);
            source.Send(50, 20, Start.AddMilliseconds(30));

            Assert.Equal(new[] { new DiuPoint(100, 40), new DiuPoint(75, 30) }, output);
            Assert.Equal(new DiuPoint(75, 30), filter.LastCoordinate.Coordinate);
        }

        [Theory]
        [InlineData(2.0, 1.0)]
        [InlineData(-1.0, 0.0)]
        public void SmoothingFactorIsKeptBetweenZeroAndOne(double given, double kept)
        {
            Assert.Equal(kept, new ExponentialSmoothingFilterDecorator(new FakeCoordinateProvider()) { Alpha = given }.Alpha);
        }

        [Fact]
        public void SelfAdjustingSmoothingFollowsTheNoiseBetweenItsThresholds()
        {
            var alpha = new ExponentialSmoothingAlphaAdjuster();
            var window = new ExponentialSmoothingTimeWindowAdjuster();

            Assert.Equal(0.6, alpha.AlphaFromNoise(10), 6);
            Assert.Equal(0.2, alpha.AlphaFromNoise(500), 6);
            Assert.Equal(0.3, alpha.AlphaFromNoise(97.5), 6);
            Assert.Equal(105, window.MedianWindowLengthFromNoise(0), 6);
            Assert.Equal(177.5, window.MedianWindowLengthFromNoise(97.5), 6);
            Assert.Equal(250, window.MedianWindowLengthFromNoise(1000), 6);
        }

        [Fact]
        public void MedianFilterTakesTheMedianOfItsTimeWindowOnly()
        {
            var filter = new MedianFilter();
            Func<double, int, double> filterX = (x, ms) => filter.FilterCoordinate(new TimestampedCoordinate(new DiuPoint(x, 0), Start.AddMilliseconds(ms))).Coordinate.X;

            Assert.Equal(10, filterX(10, 0));
            // Of an even count the lower middle value is taken.
            Assert.Equal(10, filterX(1000, 10));
            Assert.Equal(12, filterX(12, 20));
            // 300 ms later the earlier samples have left the 105 ms window.
            Assert.Equal(50, filterX(50, 320));
        }

        [Fact]
        public void MovingAverageAveragesTheLastPoints()
        {
            var source = new FakeCoordinateProvider();
            var filter = new MovingAverageDecorator(source, 3);
            var output = Collect(filter);

            foreach (var x in new[] { 3.0, 6, 9, 12 })
            {
                source.Send(x, 2 * x, Start);
            }

            Assert.Equal(new[] { 3.0, 4.5, 6, 9 }, output.ConvertAll(p => p.X));
            Assert.Equal(new DiuPoint(9, 18), filter.LastCoordinate.Coordinate);
        }

        [Fact]
        public void NoiseMeterGivesThreeStandardDeviationsOfTheStepLength()
        {
            var meter = new NoiseMeter();
            double noise = 0;
            for (var i = 1; i <= 10; i++)
            {
                // Steps of 6 and 8 are 10 apart.
                noise = meter.MeasureTripleStandardDeviationOfDistance(new TimestampedCoordinate(new DiuPoint(6 * i, 8 * i), Start.AddMilliseconds(i * 16)));
            }

            Assert.Equal(10 / 1.128 * 3, noise, 6);
            Assert.Equal(0, new NoiseMeter().MeasureTripleStandardDeviationOfDistance(new TimestampedCoordinate(new DiuPoint(), Start)));
        }

        [Fact]
        public void EyePositionFilterExtrapolatesALostEyeAndDropsOneNeverSeen()
        {
            var filter = new EyePositionFilter();
            Func<double, EyeValidity, EyeValidity, Tuple<Point, Point>> sample = (x, left, right) => filter.Filter(new RawGazeCoordinateEventArgs
            {
                CameraLeftEye = new Point(x, 0.5),
                CameraRightEye = new Point(x + 0.3, 0.5),
                ValidityLeftEye = left,
                ValidityRightEye = right
            });

            Assert.Equal(Tuple.Create(new Point(0.1, 0.5), new Point(0.4, 0.5)), sample(0.1, EyeValidity.Validity0, EyeValidity.Validity0));
            sample(0.2, EyeValidity.Validity0, EyeValidity.Validity0);

            // The left eye is lost: it moves on as it moved before; the right eye is as measured.
            var lost = sample(0.9, EyeValidity.Validity4, EyeValidity.Validity0);
            Assert.Equal(0.3, lost.Item1.X, 6);
            Assert.Equal(new Point(1.2, 0.5), lost.Item2);

            var fresh = new EyePositionFilter().Filter(new RawGazeCoordinateEventArgs { ValidityLeftEye = EyeValidity.Validity2, ValidityRightEye = EyeValidity.Validity2 });
            Assert.Equal(Tuple.Create(new Point(-1, -1), new Point(-1, -1)), fresh);
        }
    }
}
