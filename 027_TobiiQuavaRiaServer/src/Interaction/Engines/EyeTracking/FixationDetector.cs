using System;
using System.Collections.Generic;
using System.Windows;

using Tobii.QuavaRia.Utilities;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking
{
    /// <summary>
    /// Performs simple dwell click detection based on eye tracking (no hand hardware) in a defined area
    /// using fixed detection rules.
    /// </summary>
    internal class FixationDetector
    {
        /// <summary>
        /// Starting means there are too few buffered points, Idle means enough points are buffered
        /// to test for a fixation, and InFixation means dwell time is being accumulated.
        /// </summary>
        enum State
        {
            Starting,
            Idle,
            InFixation
        }

        /// <summary>
        /// The DegreesToPixels helper uses this factor to convert the 0.5 degree radius to 20
        /// pixels.
        /// </summary>
        const double _pixelsPerDegree = 40;
        //Delay of point decay.
        const double _preFixationDelaySeconds = 0.45;
        //Radius of fixation perceived as relative to the center of fixation
        const double _fixationRadiusDegrees = 0.5;
        //Minimum fraction of points within radius to start fixation
        const double _requiredFractionOfPointsWithinFixationCircle = 0.8;

        /// <summary>
        /// A fixation is cancelled only on the fifth stray point in a row; any point back inside
        /// the radius resets the count.
        /// </summary>
        const int _maxNumberOfConsecutiveStrayPoints = 4;

        // Parameters.
        double _fixationRadiusPixels = DegreesToPixels(_fixationRadiusDegrees);
        double _dwellTimeMillis;

        // State.
        State _state;
        LinkedList<TimestampedPoint> _inputFifo = new LinkedList<TimestampedPoint>();
        Point _fixationPoint;
        ulong _fixationStartTimeStamp;
        int _consecutiveStrayPoints = 0;

        public FixationDetector(double dwellTimeMillis)
        {
            _dwellTimeMillis = dwellTimeMillis;
        }

        /// <summary>
        /// Gets or sets the dwell time in milliseconds.
        /// </summary>
        public double DwellTimeMillis
        {
            get { return _dwellTimeMillis; }
            set
            {
                // Changing the dwell time discards the buffered points and any fixation in
                // progress, because the elapsed time was measured against the old limit.
                if (value != _dwellTimeMillis)
                {
                    _dwellTimeMillis = value;
                    Reset();
                }
            }
        }
        /// <summary>
        /// Gets the pre-fixation delay in seconds.
        /// </summary>
        public static double PreFixationDelaySeconds { get { return _preFixationDelaySeconds; } }
        /// <summary>
        /// Fires when fixation has started.
        /// </summary>
        public event EventHandler<CoordinateEventArgs> FixationStarted;
        /// <summary>
        /// Fires when fixation has ended. Check the Coordinate property of the event args.
        /// If this Coordinate is null, the fixation has ended but no dwell time has accumulated.
        /// </summary>
        public event EventHandler<FixationEndEventArgs> FixationEnded;
        /// <summary>
        /// Updates the detector with a new gaze data sample.
        /// </summary>
        /// <param name="pixelPoint">Screen coordinate in pixels.</param>
        /// <param name="timestamp">Time stamp in microseconds.</param>
        public void Update(Point pixelPoint, ulong timestamp)
        {
            // Check for jump in time stamps.
            if (_inputFifo.Count > 0 && timestamp < _inputFifo.Last.Value.Timestamp)
            {
                // Timestamps are not monotonously increasing; throw away results
                Reset();
            }
            // Buffering comes before the median so that the newest sample affects the fixation
            // point.
            AddToInputFifo(new TimestampedPoint(pixelPoint, timestamp));

            // Calculate fixation point.
            _fixationPoint = QuavaRia.Server.Interaction.Engines.EyeTracking.Filters.TimeStampedPointUtils.Median(_inputFifo);

            switch (_state)
            {
                case State.Idle:
                    // Are enough of the points within the fixation radius, then we have a valid fixation.
                    int nearPointsCount = 0;
                    foreach (var point in _inputFifo)
                    {
                        if (_fixationPoint.DistanceTo(point.Point) <= _fixationRadiusPixels)
                        {
                            nearPointsCount++;
                        }
                    }
                    // At least 80 percent of the buffered points must lie within 20 px of the
                    // median; for example, 8 of 10 points passes.
                    if (nearPointsCount >= _inputFifo.Count * _requiredFractionOfPointsWithinFixationCircle)
                    {
                        StartFixation(timestamp);
                    }
                    break;
                case State.InFixation:
                    // Cancel fixation on massive outliers
                    if (_fixationPoint.DistanceTo(pixelPoint) > _fixationRadiusPixels)
                    {
                        _consecutiveStrayPoints++;
                        if (_consecutiveStrayPoints > _maxNumberOfConsecutiveStrayPoints)
                        {
                            CancelFixation();
                            break;
                        }
                    }
                    else
                    {
                        _consecutiveStrayPoints = 0;
                    }

                    // Check for end the of fixation
                    if ((timestamp - _fixationStartTimeStamp) >= (_dwellTimeMillis * 1000))
                    {
                        //Time limit reached
                        EndFixation(timestamp);
                    }
                    break;
            }
        }
        /// <summary>
        /// Stops detection and fires the FixationEnded event without a coordinate if a fixation was in progress.
        /// </summary>
        public void Reset()
        {
            // An active fixation is cancelled so that listeners get a FixationEnded event with no
            // coordinate; otherwise the buffer is simply cleared.
            if (_state == State.InFixation)
            {
                CancelFixation();
            }
            else
            {
                _state = State.Starting;
                _inputFifo.Clear();
            }
        }

        void AddToInputFifo(TimestampedPoint entry)
        {
            _inputFifo.AddLast(entry);
            // The buffer keeps about the last 0.45 s of samples, which is 450000 microseconds.
            while (_inputFifo.Count > 0 && entry.Timestamp - _inputFifo.First.Value.Timestamp > _preFixationDelaySeconds * 1000000)
            {
                // Prune first elements while the span between first and last time exceeds the pre-fixation delay
                _inputFifo.RemoveFirst();

                // Leaving Starting needs more than two points after pruning, and the state moves
                // to Idle only while pruning is taking place.
                if (_inputFifo.Count > 2) // Need at least three points
                {
                    if (_state == State.Starting)
                    {
                        _state = State.Idle;
                    }
                }
                else
                {
                    // This can also move an InFixation state back to Starting, which raises
                    // FixationEnded without a coordinate.
                    bool wasInFixation = _state == State.InFixation;
                    _state = State.Starting;
                    if (wasInFixation)
                    {
                        OnFixationCanceled();
                    }
                }
            }
        }

        void CancelFixation()
        {
            if (_state == State.InFixation)
            {
                _state = State.Starting;
                _inputFifo.Clear();
                OnFixationCanceled();
            }
        }
        void StartFixation(ulong timestamp)
        {
            _fixationStartTimeStamp = timestamp;
            _state = State.InFixation;
            _consecutiveStrayPoints = 0;
            OnFixationStarted();
        }
        void EndFixation(ulong timestamp)
        {
            // Clearing the buffer makes the next fixation wait for a fresh 0.45 s of samples.
            _state = State.Starting;
            _inputFifo.Clear();
            OnFixationCompleted(timestamp);
        }
        void OnFixationStarted()
        {
            if (FixationStarted != null)
            {
                FixationStarted(this, new CoordinateEventArgs(new TimestampedPoint(_fixationPoint, _fixationStartTimeStamp)));
            }
        }
        void OnFixationCompleted(ulong timestamp)
        {
            if (FixationEnded != null)
            {
                FixationEnded(this, new FixationEndEventArgs(new TimestampedPoint(_fixationPoint, timestamp)));
            }
        }
        void OnFixationCanceled()
        {
            if (FixationEnded != null)
            {
                FixationEnded(this, new FixationEndEventArgs());
            }
        }

        static double DegreesToPixels(double degrees)
        {
            return degrees * _pixelsPerDegree;
        }
    }
}
