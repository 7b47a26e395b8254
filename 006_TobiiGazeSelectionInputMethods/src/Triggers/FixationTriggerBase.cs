/*
 * Detects gaze fixations on the display and raises Triggered once each time one begins. It
 * subscribes to the gaze provider only while Triggered has listeners. Each valid sample is
 * projected onto the display plane and queued with its timestamp, and old entries are trimmed off.
 * The queue then counts as a fixation when it has enough samples, enough of them lie within an
 * angular tolerance of the median point, and it spans a long enough time. The averaged position is
 * scaled to display-area units and raised once per fixation, and the trigger re-arms only after a
 * sample with no fixation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Media3D;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.InputMethods.EyeTracking;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class FixationTriggerBase : DisposableBase, ITrigger, IManualTrigger
    {
        private readonly IGazeDataProvider _gazeDataProvider;
        private readonly IDisplayPlaneProvider _displayPlaneProvider;
        private readonly IDisplayAreaProvider _areaProvider;
        /// <summary>
        /// Projected gaze points in enqueue order, so the oldest is at the front;
        /// RemoveOldGazeDataFromQueue keeps its span at most MinimumTimeSpanForFixation +
        /// SampleSetBufferTimeSpan.
        /// </summary>
        private readonly Queue<Tuple<Point, DateTime>> _recentGazeDataQueue = new Queue<Tuple<Point, DateTime>>();
        /// <summary>
        /// Only the write lock is used, and CheckForFixation waits at most 1 ms for it; a sample
        /// that misses the lock is not queued and is treated as "no fixation", which clears
        /// _isInFixation.
        /// </summary>
        private readonly ReaderWriterLockSlim _gazeDataQueueLock = new ReaderWriterLockSlim();
        private EventHandler<TriggeredEventArgs> _triggered;
        /// <summary>
        /// Edge latch: set when Triggered fires and cleared by any processed sample without a
        /// fixation, so one long fixation fires only once.
        /// </summary>
        private bool _isInFixation;
        /// <summary>
        /// Last valid eye distance, reused when an eye is found but its distance is not valid; 650
        /// applies until the first valid reading.
        /// </summary>
        private double _averageDistance = 650;

        public FixationTriggerBase(IGazeDataProvider gazeDataProvider, IDisplayPlaneProvider displayPlaneProvider, IDisplayAreaProvider areaProvider)
        {
            if (gazeDataProvider == null) throw new ArgumentNullException("gazeDataProvider");
            if (displayPlaneProvider == null) throw new ArgumentNullException("displayPlaneProvider");
            if (areaProvider == null) throw new ArgumentNullException("areaProvider");
            _gazeDataProvider = gazeDataProvider;
            _displayPlaneProvider = displayPlaneProvider;
            _areaProvider = areaProvider;

            // defaults
            SampleSetBufferTimeSpan = TimeSpan.FromMilliseconds(200);
            MinimumTimeSpanForFixation = TimeSpan.FromMilliseconds(350);
            FixationDegreeTolerance = 0.75;
            RequiredFractionOfCoordinatesWithinFixationRadius = 0.8;
            RequiredSampleSetSize = 4;
        }

        /// <summary>
        /// The gaze handler is attached when the first listener subscribes and detached when the
        /// last one leaves, so no gaze samples are processed while nobody listens.
        /// </summary>
        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                if (_triggered == null)
                {
                    _gazeDataProvider.GazeDataChanged += GazeDataChangedHandler;
                }
                _triggered += value;
            }
            remove
            {
                _triggered -= value;
                if (_triggered == null)
                {
                    _gazeDataProvider.GazeDataChanged -= GazeDataChangedHandler;
                }
            }
        }

        public Size DisplayPlane
        {
            get { return _displayPlaneProvider.MillimeterSize; }
        }

        public Size DisplayArea
        {
            get { return _areaProvider.DiuSize; }
        }

        public int RequiredSampleSetSize { get; set; }
        public double RequiredFractionOfCoordinatesWithinFixationRadius { get; set; }
        public TimeSpan MinimumTimeSpanForFixation { get; set; }
        public double FixationDegreeTolerance { get; set; }
        public TimeSpan SampleSetBufferTimeSpan { get; set; }

        /// <summary>
        /// Raises Triggered right away with the caller's value, without any gaze check and without
        /// touching _isInFixation.
        /// </summary>
        public void Trigger(object value)
        {
            OnTriggered(new TriggeredEventArgs(value));
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // Detaches the gaze handler even if Triggered still has listeners.
                _gazeDataProvider.GazeDataChanged -= GazeDataChangedHandler;
                _gazeDataQueueLock.Dispose();
            }
        }

        protected virtual void OnTriggered(TriggeredEventArgs e)
        {
            var handler = _triggered;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static bool IsValidDistance(double distance)
        {
            // A distance of 20 or less counts as no reading.
            return distance > 20;
        }

        /// <summary>
        /// Both eyes valid gives their mean, e.g. 600 and 700 give 650; one valid eye gives its own
        /// distance. If an eye is found but none is valid, the last stored value is returned, and
        /// if no eye is found the result is 0. Each valid result is stored in _averageDistance.
        /// </summary>
        private double GetAverageDistance(GazeDataChangedEventArgs gazeData)
        {
            if (gazeData.FoundLeftEye && IsValidDistance(gazeData.DistanceLeftEye) &&
                gazeData.FoundRightEye && IsValidDistance(gazeData.DistanceRightEye))
            {
                _averageDistance = 0.5 * (gazeData.DistanceLeftEye + gazeData.DistanceRightEye);
                return _averageDistance;
            }
            if (gazeData.FoundLeftEye && IsValidDistance(gazeData.DistanceLeftEye) &&
                (!gazeData.FoundRightEye || !IsValidDistance(gazeData.DistanceRightEye)))
            {
                _averageDistance = gazeData.DistanceLeftEye;
                return _averageDistance;
            }
            if (gazeData.FoundRightEye && IsValidDistance(gazeData.DistanceRightEye) &&
                (!gazeData.FoundLeftEye || !IsValidDistance(gazeData.DistanceLeftEye)))
            {
                _averageDistance = gazeData.DistanceRightEye;
                return _averageDistance;
            }
            return (gazeData.FoundLeftEye || gazeData.FoundRightEye) ? _averageDistance : 0;
        }

        /// <summary>
        /// Places the eye at the given distance in front of the plane's centre and returns the
        /// angle between the rays to the two points. Vector3D.AngleBetween gives degrees, which is
        /// what FixationDegreeTolerance is compared against. Example: points 5 left and 5 right of
        /// centre at distance 650 give about 0.44° each, about 0.88° in total, which is over the
        /// 0.75 default.
        /// </summary>
        private double RadianDistanceBetween(Point pointA, Point pointB, double distance)
        {
            var displayCenterX = 0.5 * DisplayPlane.Width;
            var displayCenterY = 0.5 * DisplayPlane.Height;

            var lookAt = new Point3D(displayCenterX, displayCenterY, distance);

            var lookAtMinusPointA = lookAt - new Point3D(pointA.X, pointA.Y, 0);
            var lookAtMinusPointB = lookAt - new Point3D(pointB.X, pointB.Y, 0);
            return Vector3D.AngleBetween(lookAtMinusPointA, lookAtMinusPointB);
        }

        private bool ContainsFixation(IEnumerable<Tuple<Point, DateTime>> gazeDataQueue, double distance, TimeSpan minimumFixationTimeSpan)
        {
            // Materialises the sequence once so that the several passes below read the same
            // snapshot.
            var enumerable = gazeDataQueue as Tuple<Point, DateTime>[] ?? gazeDataQueue.ToArray();
            if (enumerable.Count() < RequiredSampleSetSize)
            {
                return false;
            }
            // The centre is the per-axis median, so a few stray samples do not pull it the way a
            // mean would.
            var medianX = enumerable.Select(x => x.Item1.X).Median();
            var medianY = enumerable.Select(x => x.Item1.Y).Median();

            var medianPoint = new Point(medianX, medianY);

            // Example: with 10 samples and the default 0.8, at least 8 must lie within
            // FixationDegreeTolerance of the median.
            var fractionWithinFixationRadius = enumerable.FractionWhere(tuple => RadianDistanceBetween(medianPoint, tuple.Item1, distance) <= FixationDegreeTolerance);
            var fractionWithinFixationRadiusEnough = fractionWithinFixationRadius >= RequiredFractionOfCoordinatesWithinFixationRadius;
            // Relies on queue order: the first element is the oldest sample and the last is the
            // newest.
            var fixationTimeLongEnough = enumerable.Last().Item2 - enumerable.First().Item2 >= minimumFixationTimeSpan;
            return fractionWithinFixationRadiusEnough && fixationTimeLongEnough;
        }

        private void UpdateGazeDataQueue(GazeDataChangedEventArgs gazeData)
        {
            // Offsets are removed here and added back in CheckForFixation after scaling, so queued
            // points are relative to the area's top-left.
            var point = gazeData.ProjectAtPlane(_areaProvider, DisplayPlane);
            point = new Point(point.X - _areaProvider.DiuLeft, point.Y - _areaProvider.DiuTop);
            _recentGazeDataQueue.Enqueue(new Tuple<Point, DateTime>(point, gazeData.Timestamp));
            RemoveOldGazeDataFromQueue();
        }

        /// <summary>
        /// Called right after an enqueue, so the queue is never empty here.
        /// </summary>
        private void RemoveOldGazeDataFromQueue()
        {
            var latestTimeStamp = _recentGazeDataQueue.Last().Item2;
            var oldestTimeStamp = _recentGazeDataQueue.Peek().Item2;
            var totalSeconds = latestTimeStamp.Subtract(oldestTimeStamp).TotalSeconds;
            // If the newest sample is more than 5 s older than the oldest (timestamps went
            // backwards), the whole window is discarded.
            if (totalSeconds < -5)
            {
                _recentGazeDataQueue.Clear();
                return;
            }
            // With the defaults, 350 + 200 ms, samples older than 550 ms before the newest are
            // dropped. The loop stops at the newest element at the latest, so Peek never sees an
            // empty queue.
            while (latestTimeStamp - oldestTimeStamp > MinimumTimeSpanForFixation + SampleSetBufferTimeSpan)
            {
                _recentGazeDataQueue.Dequeue();
                oldestTimeStamp = _recentGazeDataQueue.Peek().Item2;
            }
        }

        private void CheckForFixation(GazeDataChangedEventArgs gazeData)
        {
            var containsFixation = false;
            var fixationCoords = new DiuPoint();

            if (_gazeDataQueueLock.TryEnterWriteLock(1))
            {
                try
                {
                    // The distance is taken before the sample is queued, and it updates
                    // _averageDistance even when the fixation test fails.
                    var averageDistance = GetAverageDistance(gazeData);
                    UpdateGazeDataQueue(gazeData);
                    containsFixation = ContainsFixation(_recentGazeDataQueue, averageDistance, MinimumTimeSpanForFixation);

                    // Reports the mean of every queued point, not the median used for the test;
                    // when there is no fixation the NaN coordinates are never raised.
                    var avgX = containsFixation ? _recentGazeDataQueue.Average(tpl => tpl.Item1.X) : double.NaN;
                    var avgY = containsFixation ? _recentGazeDataQueue.Average(tpl => tpl.Item1.Y) : double.NaN;
                    var centeredCoords = TranslatePointFromDisplayPlaneToDisplayArea(avgX, avgY);
                    fixationCoords = new DiuPoint(centeredCoords.X + _areaProvider.DiuLeft, centeredCoords.Y + _areaProvider.DiuTop);
                }
                finally
                {
                    _gazeDataQueueLock.ExitWriteLock();
                }
            }
            
            // Handlers run after the lock is released, so they can call back without contending
            // for it.
            if (!containsFixation)
            {
                _isInFixation = false;
            }
            if (containsFixation && !_isInFixation)
            {
                _isInFixation = true;
                OnTriggered(new TriggeredEventArgs(fixationCoords));
            }
        }

        private DiuPoint TranslatePointFromDisplayPlaneToDisplayArea(double fixationX, double fixationY)
        {
            // Example: a plane 500 wide and an area 1920 wide give a scale of 3.84, so x = 250
            // maps to 960.
            var widthScale = DisplayArea.Width / DisplayPlane.Width;
            var heightScale = DisplayArea.Height / DisplayPlane.Height;
            return new DiuPoint(
                fixationX * widthScale,
                fixationY * heightScale);
        }

        private void GazeDataChangedHandler(object sender, GazeDataChangedEventArgs e)
        {
            // Invalid samples are neither queued nor allowed to reset the fixation latch.
            if (e.IsValidGazePoint())
            {
                CheckForFixation(e);
            }
        }
    }

    /// <summary>
    /// Exported as the "FixationTrigger" ITrigger. It takes the minimum fixation time and the
    /// angular tolerance from settings and keeps the base defaults for the rest.
    /// </summary>
    [Export(typeof(ITrigger))]
    [ExportMetadata("Id", "FixationTrigger")]
    public class FixationTrigger : FixationTriggerBase
    {
        [ImportingConstructor]
        public FixationTrigger(ISettingsStore settingsStore, IGazeDataProvider gazeDataProvider, IDisplayPlaneProvider displayPlaneProvider, IDisplayAreaProvider areaProvider)
            : base(gazeDataProvider, displayPlaneProvider, areaProvider)
        {
            MinimumTimeSpanForFixation =
                TimeSpan.FromMilliseconds(
                    settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.MinimumMillisecondsForFixation));

            FixationDegreeTolerance =
                settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.FixationRadiusInDegrees);
        }
    }
}
