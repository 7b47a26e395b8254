namespace Tobii.GazeSelection.TecSuiteInteraction.Tests
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.EyeTrackingEngineDouble;
    using Tobii.GazeSelection.InputMethods.EyeTracking;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Xunit;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    /// <summary>
    /// The engine contract names a WPF window, so no engine can be loaded where WPF is missing
    /// (under Mono): these tests run where PresentationFramework is present.
    /// </summary>
    public class GazeDataProviderTests
    {
        private readonly List<DiuPoint> _coordinates = new List<DiuPoint>();
        private readonly List<GazeDataChangedEventArgs> _gaze = new List<GazeDataChangedEventArgs>();
        private readonly MouseHookDouble _mouse = new MouseHookDouble();

        [WpfFact]
        public void RawGazeBecomesScreenCoordinates()
        {
            var engine = new EngineDouble();
            var area = Listen(engine);

            engine.Sample(new Point(0.25, 0.75));

            Assert.Single(_coordinates);
            Assert.Equal(System.Math.Round(area.DiuLeft + 0.25 * area.DiuWidth), _coordinates[0].X);
            Assert.Equal(System.Math.Round(area.DiuTop + 0.75 * area.DiuHeight), _coordinates[0].Y);
            Assert.Equal(600, _gaze[0].DistanceLeftEye);
        }

        [WpfFact]
        public void NoCoordinatesWhilePausedOrWhileTheMouseIsInUse()
        {
            var engine = new EngineDouble { EyeControlInteractionMode = EyeControlInteractionMode.Paused };
            Listen(engine);

            engine.Sample(new Point(0.5, 0.5));
            engine.EyeControlInteractionMode = EyeControlInteractionMode.Enabled;
            _mouse.Move(new Point(10, 10));
            engine.Sample(new Point(0.5, 0.5));

            Assert.Empty(_coordinates);
            Assert.Equal(2, _gaze.Count);
            Assert.True(double.IsNaN(_gaze[1].GazePointData.X));
        }

        [WpfFact]
        public void AnEyeTheProfileDoesNotTrackOrTheTrackerDisownsIsNotFound()
        {
            var engine = new EngineDouble { IsTrackingLeftEye = false };
            Listen(engine);

            engine.Sample(new Point(0.5, 0.5), right: EyeValidity.ValidityInvalidUnknownToTrackingSystemDoNotUse);

            Assert.False(_gaze[0].FoundLeftEye);
            Assert.False(_gaze[0].FoundRightEye);
            Assert.Empty(_coordinates);
        }

        [Fact]
        public void TheEyePositionFilterExtrapolatesALostEyeFromItsLastTwoPositions()
        {
            var filter = new EyePositionFilter();
            filter.Filter(Eyes(0.5, EyeValidity.ValidityValid));
            filter.Filter(Eyes(0.6, EyeValidity.ValidityValid));

            var filtered = filter.Filter(Eyes(0.9, EyeValidity.ValidityInvalidNotFound));

            Assert.Equal(0.9, filtered.Item1.X, 6);
            Assert.Equal(0.7, filtered.Item2.X, 6);
        }

        private static RawGazeCoordinateEventArgs Eyes(double x, EyeValidity right)
        {
            return new RawGazeCoordinateEventArgs
            {
                CameraLeftEye = new Point(x, 0.5),
                CameraRightEye = new Point(x, 0.5),
                ValidityLeftEye = EyeValidity.ValidityValid,
                ValidityRightEye = right
            };
        }

        /// <summary>Takes the engine as an object, so this class loads where the engine cannot.</summary>
        private IDisplayAreaProvider Listen(object engine)
        {
            var area = new DisplayAreaProvider(Dispatcher.CurrentDispatcher, new PrimaryScreenProvider());
            var gazeDataProvider = new GazeDataProvider(Dispatcher.CurrentDispatcher, (IEyeTrackingEngineClient)engine, new TecSuiteHooksWrapper(_mouse, null, null, null), new EyePositionFilter(), 10000);
            gazeDataProvider.GazeDataChanged += (sender, e) => _gaze.Add(e);
            new GazeCoordinateProvider(gazeDataProvider, area).CoordinateChanged += (sender, e) => _coordinates.Add(e.Coordinate);
            return area;
        }
    }
}
