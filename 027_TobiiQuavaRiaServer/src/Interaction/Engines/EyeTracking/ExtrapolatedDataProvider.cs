/*
 * Sits between a gaze-event source and its listeners. The constructor subscribes to the source's
 * five events, and each one is re-raised from this object: four of them unchanged, and gaze
 * samples rebuilt. For each sample, the two eye validities are mapped to one TrackingStatus, which
 * decides whether each eye's relative position is kept or replaced by null. Each eye's value then
 * goes into a window of up to ten entries, and ExtrapolatePosition reads that window to supply a
 * position for an eye whose latest entry is null. Close detaches from the source, and after that
 * nothing more is forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tobii.EyeTracking;
using Tobii.Gaze.Core;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking
{
    /// <summary>
    /// Wraps an IDranemexClientEvents source and re-raises its events, filling missing per-eye relative
    /// positions by extrapolating from the recent samples of that eye.
    /// </summary>
    public class ExtrapolatedDataProvider : IDranemexClientEvents
    {
        /// <summary>
        /// Source whose events are forwarded; Close sets it to null, so a second Close does
        /// nothing.
        /// </summary>
        IDranemexClientEvents _provider;
        /// <summary>
        /// Sliding windows of recent relative positions per eye, oldest first; null entries stay
        /// in, so gaps are counted in samples when extrapolating.
        /// </summary>
        readonly List<Point3D?> _latestLeftEyePoints = new List<Point3D?>();
        readonly List<Point3D?> _latestRightEyePoints = new List<Point3D?>();
        /// <summary>
        /// Guards both windows so that adding, trimming and reading them happen together for each
        /// sample.
        /// </summary>
        readonly object _eyePositionCollectionsLock = new object();

        /// <summary>
        /// Window length: adding an eleventh entry pushes out the oldest.
        /// </summary>
        const int MaxCountOfExtrapolatedGazeDataPosition = 10;

        /// <summary>
        /// Reported for an eye when its window yields nothing, i.e. the latest entry is null and
        /// fewer than two valid entries remain.
        /// </summary>
        private readonly Point3D _defaultPoint = new Point3D(-1, -1, -1);

        /// <summary>
        /// The provider must not be null, since its events are subscribed at once; forwarding
        /// starts as soon as listeners attach here.
        /// </summary>
        public ExtrapolatedDataProvider(IDranemexClientEvents provider)
        {
            _provider = provider;

            _provider.GazeData += OnGazeData;
            _provider.ConnectionStateChanged += OnConnectionStateChanged;
            _provider.Error += OnError;
            _provider.TrackingStarted += OnTrackingStarted;
            _provider.TrackingStopped += OnTrackingStopped;
        }

        private void OnTrackingStopped(object sender, EventArgs e)
        {
            // Copying the delegate before the null check keeps the call from hitting null if the
            // last listener leaves in between; every forwarder below uses the same pattern.
            var handler = TrackingStopped;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnTrackingStarted(object sender, EventArgs e)
        {
            var handler = TrackingStarted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnError(object sender, DranemexErrorEventArgs e)
        {
            var handler = Error;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnConnectionStateChanged(object sender, DranemexConnectionStateChangedEventArgs e)
        {
            var handler = ConnectionStateChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnGazeData(object sender, DranemexGazeDataEventArgs e)
        {
            // Timestamp, eye positions and gaze points are copied as they arrive; only the
            // relative positions are rewritten.
            var timestamp = e.Data.TimestampMicroSec;
            Point3D? newRightEyePoint = new Point3D(e.Data.RightEyeRelativePos.X,
                                                   e.Data.RightEyeRelativePos.Y,
                                                   e.Data.RightEyeRelativePos.Z);

            Point3D? newLeftEyePoint = new Point3D(e.Data.LeftEyeRelativePos.X,
                                                  e.Data.LeftEyeRelativePos.Y,
                                                  e.Data.LeftEyeRelativePos.Z);

            var validity = TranslateValidityTrackingStatus(e.Data.ValidityLeftEye,
                                                           e.Data.ValidityRightEye);

            // BothEyesTracked keeps both points, the one-eye statuses null the other eye, and
            // anything else, OneEyeTrackedUnknownWhich and NoEyesTracked included, nulls both.
            switch (validity)
            {
                case TrackingStatus.OnlyLeftEyeTracked:
                case TrackingStatus.OneEyeTrackedProbablyLeft:
                    //erase right eye coordinates when tracking left eye only
                    newRightEyePoint = null;
                    break;
                case TrackingStatus.OneEyeTrackedProbablyRight:
                case TrackingStatus.OnlyRightEyeTracked:
                    //erase left eye coordinates when tracking right eye only
                    newLeftEyePoint = null;
                    break;
                case TrackingStatus.BothEyesTracked:
                    break;
                default:
                    //erase points when no single eye can be identified
                    newLeftEyePoint = null;
                    newRightEyePoint = null;
                    break;
            }

            Point3D leftEye, rightEye;
            lock (_eyePositionCollectionsLock)
            {
                // An entry is added every sample, null or not, so window positions match sample
                // order; RemoveAt(0) keeps the length at ten at most.
                _latestLeftEyePoints.Add(newLeftEyePoint);
                if (_latestLeftEyePoints.Count > MaxCountOfExtrapolatedGazeDataPosition)
                {
                    _latestLeftEyePoints.RemoveAt(0);
                }

                _latestRightEyePoints.Add(newRightEyePoint);
                if (_latestRightEyePoints.Count > MaxCountOfExtrapolatedGazeDataPosition)
                {
                    _latestRightEyePoints.RemoveAt(0);
                }

                // Read inside the lock so each eye's result comes from the window just updated.
                leftEye = ExtrapolatePosition(_latestLeftEyePoints) ?? _defaultPoint;
                rightEye = ExtrapolatePosition(_latestRightEyePoints) ?? _defaultPoint;
            }

            // The rebuilt sample carries the combined validity rather than the two raw per-eye
            // values.
            var eyeData = new GazeData(timestamp, validity,
                new GazeDataEye(new Point3D(e.Data.LeftEyePos.X, e.Data.LeftEyePos.Y, e.Data.LeftEyePos.Z),
                                leftEye,
                                new Point3D(e.Data.LeftEyeGazePoint.X, e.Data.LeftEyeGazePoint.Y, e.Data.LeftEyeGazePoint.Z),
                                new Point2D(e.Data.LeftEyeRelativeGazePoint.X, e.Data.LeftEyeRelativeGazePoint.Y)),
                new GazeDataEye(new Point3D(e.Data.RightEyePos.X, e.Data.RightEyePos.Y, e.Data.RightEyePos.Z),
                                rightEye,
                                new Point3D(e.Data.RightEyeGazePoint.X, e.Data.RightEyeGazePoint.Y, e.Data.RightEyeGazePoint.Z),
		                        new Point2D(e.Data.RightEyeRelativeGazePoint.X, e.Data.RightEyeRelativeGazePoint.Y)));

            var handler = GazeData;
            if (handler != null)
            {
                // Raised with the source's sender, not this object.
                handler(sender, new DranemexGazeDataEventArgs(new Tobii.EyeTracking.Extension.Gaze.GazeData(eyeData)));
            }
        }

        /// <summary>
        /// Returns the latest entry when it has a value; otherwise extrapolates linearly from the
        /// last two valid entries, scaling their step by samples since the last valid one over the
        /// samples between the two.
        /// </summary>
        private Point3D? ExtrapolatePosition(List<Point3D?> latestPoints)
        {
            // Not reached from OnGazeData, which adds an entry before every call.
            if (latestPoints.Count == 0)
            {
                return null;
            }

            var lastItem = latestPoints.Last();
            if (!lastItem.HasValue)
            {
                var localCollection = latestPoints.Where(p => p.HasValue).Select(p => p.Value).ToList();

                // One valid entry gives no direction to extrapolate from, so null is returned and
                // the caller uses the default point.
                if (localCollection.Count <= 1)
                {
                    return null;
                }

                var currPoint = localCollection.Last();
                var prevPoint = localCollection.ElementAt(localCollection.Count - 2);

                // The indices are the positions of the last two valid entries in the window.
                var currPointIndex = latestPoints.FindLastIndex(p => p.HasValue);
                // Searches backward from just before the last valid index; at least two valid
                // entries exist here, so this is not -1.
                var prevPointIndex = latestPoints.FindLastIndex(currPointIndex - 1, p => p.HasValue);

                // Example: ten entries, valid at indexes 5 and 7, null at 8 and 9, give distances
                // 2 and 2; X of 0.4 then 0.5 yields 0.5 + 0.1 × 2 / 2 = 0.6.
                var distanceOfNextPointToCurrPoint = latestPoints.Count - 1 - currPointIndex;
                var distanceOfCurrPointToPrevPoint = currPointIndex - prevPointIndex;

                return new Point3D(currPoint.X + (currPoint.X - prevPoint.X) * distanceOfNextPointToCurrPoint / distanceOfCurrPointToPrevPoint,
                                  currPoint.Y + (currPoint.Y - prevPoint.Y) * distanceOfNextPointToCurrPoint / distanceOfCurrPointToPrevPoint,
                                  currPoint.Z + (currPoint.Z - prevPoint.Z) * distanceOfNextPointToCurrPoint / distanceOfCurrPointToPrevPoint);
            }
            // Latest entry is valid, so it is passed through unchanged.
            return latestPoints.Last();
        }

        /// <summary>
        /// Only six exact validity pairs are recognised; any other pair, such as Valid with
        /// Probable, yields NoEyesTracked.
        /// </summary>
        TrackingStatus TranslateValidityTrackingStatus(DranemexEyeValidity leftEyeValidity, DranemexEyeValidity rightEyeValidity)
        {
            if (leftEyeValidity == DranemexEyeValidity.Valid && rightEyeValidity == DranemexEyeValidity.Valid)
            {
                return TrackingStatus.BothEyesTracked;
            }

            if (leftEyeValidity == DranemexEyeValidity.Probable && rightEyeValidity == DranemexEyeValidity.PredictedInterpolation)
            {
                return TrackingStatus.OneEyeTrackedProbablyLeft;
            }

            if (leftEyeValidity == DranemexEyeValidity.PredictedInterpolation && rightEyeValidity == DranemexEyeValidity.Probable)
            {
                return TrackingStatus.OneEyeTrackedProbablyRight;
            }

            if (leftEyeValidity == DranemexEyeValidity.PredictedGaze && rightEyeValidity == DranemexEyeValidity.PredictedGaze)
            {
                return TrackingStatus.OneEyeTrackedUnknownWhich;
            }

            if (leftEyeValidity == DranemexEyeValidity.Valid && rightEyeValidity == DranemexEyeValidity.PredictedState)
            {
                return TrackingStatus.OnlyLeftEyeTracked;
            }

            if (leftEyeValidity == DranemexEyeValidity.PredictedState && rightEyeValidity == DranemexEyeValidity.Valid)
            {
                return TrackingStatus.OnlyRightEyeTracked;
            }

            return TrackingStatus.NoEyesTracked;
        }

        /// <summary>
        /// Detaches all five handlers and drops the source; calling it again does nothing because
        /// the source is then null.
        /// </summary>
        internal void Close()
        {
            if (_provider != null)
            {
                _provider.GazeData -= OnGazeData;
                _provider.ConnectionStateChanged -= OnConnectionStateChanged;
                _provider.Error -= OnError;
                _provider.TrackingStarted -= OnTrackingStarted;
                _provider.TrackingStopped -= OnTrackingStopped;
                _provider = null;
            }
        }

        #region IDranemexClientEvents Members

        /// <summary>
        /// Each event is raised only while this object is still attached to a source.
        /// </summary>
        public event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;
        public event EventHandler<DranemexErrorEventArgs> Error;
        public event EventHandler<DranemexGazeDataEventArgs> GazeData;
        public event EventHandler<EventArgs> TrackingStarted;
        public event EventHandler<EventArgs> TrackingStopped;

        #endregion
    }
}
