/*
 * The wrapped trigger's event only sets a flag. The actual event is raised from the coordinate
 * handler: on the next update with a full window, it emits the average and clears the flag. Until
 * the window fills, a pending trigger simply waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    /// <summary>
    /// Buffers incoming coordinates and, once the decorated trigger has fired, triggers with the average of the buffered points
    /// </summary>
    public class BufferingTriggerDecorator: Trigger<DiuPoint>
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly ITrigger _trigger;
        /// <summary>
        /// Sliding window of the most recent coordinates; it is only touched inside the lock on
        /// _bufferLock.
        /// </summary>
        private readonly Queue<Point> _buffer;
        /// <summary>
        /// Set when the wrapped trigger fires, and cleared after the averaged point is raised or on
        /// Reset.
        /// </summary>
        private bool _triggered;
        private readonly object _bufferLock = new object();

        public BufferingTriggerDecorator(ICoordinateProvider coordinateProvider, ISettingsStore settingsStore, 
            ITrigger trigger)
        {
            _coordinateProvider = coordinateProvider;
            _trigger = trigger;
            _buffer = new Queue<Point>();
            // The window size is read once from the WeightOfStartPoint setting; later setting
            // changes do not reach it, although the property can be assigned directly.
            PointsToAverage = settingsStore.GetValueOrDefault(GazeSelectionSettings.WeightOfStartPoint);

            _trigger.Triggered += TriggeredHandler;
            _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
        }

        public int PointsToAverage { get; set; }

        public override void Reset()
        {
            base.Reset();
            _triggered = false;
        }

        private void TriggeredHandler(object sender, TriggeredEventArgs args)
        {
            _triggered = true;
        }

        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            lock (_bufferLock)
            {
                var point = new Point(e.Coordinate.X, e.Coordinate.Y);
                _buffer.Enqueue(point);

                // While fewer than PointsToAverage points are held, nothing is emitted, even if
                // the wrapped trigger has already fired; the flag stays set.
                if (_buffer.Count < PointsToAverage)
                {
                    return;
                }

                // Drops the oldest points until exactly PointsToAverage remain, looping because
                // PointsToAverage may have been lowered. Example: with a window of 3 holding
                // (0,0),(3,3),(6,6), adding (9,9) drops (0,0) and the average is (6,6).
                while (_buffer.Count > PointsToAverage)
                {
                    _buffer.Dequeue();
                }

                var x = _buffer.Average(p => p.X);
                var y = _buffer.Average(p => p.Y);
                var position = new DiuPoint(x, y);

                if (_triggered)
                {
                    OnTriggered(position);
                    _triggered = false;
                }
            }
        }
    }
}
