/*
 * Decides whether a zoom should be aborted because gaze has stayed outside the zoom window, grown
 * by the bounds margin, for at least a threshold of milliseconds. The first outside sample records
 * a start time, and later outside samples compare the elapsed time with the threshold. An inside
 * sample returns the result of that same check and then clears the timer.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using System;
using System.Windows;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.SelectionMethods.Zoom
{
    internal class ZoomAbortHandler
    {
        private readonly IZoomBounds _zoomBounds;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly int _zoomAbortThreshold;
        /// <summary>
        /// Null means gaze is not currently in an outside run.
        /// </summary>
        private DateTime? _userStartedLookingOutside; 

        public ZoomAbortHandler(IZoomBounds zoomBounds, IDateTimeProvider dateTimeProvider, int zoomAbortThreshold)
        {
            _zoomBounds = zoomBounds;
            _dateTimeProvider = dateTimeProvider;
            _zoomAbortThreshold = zoomAbortThreshold;
        }

        /// <summary>
        /// Determines if it should abort zooming.
        /// </summary>
        /// <param name="point">Where current tracking is located.</param>
        public bool ZoomShouldBeAborted(Point point)
        {
            Size margin = new Size(_zoomBounds.BoundsMargin, _zoomBounds.BoundsMargin);

            Rect zoomedWindowBounds = new Rect(_zoomBounds.ZoomWindowBounds.Location, _zoomBounds.ZoomWindowBounds.Size);
            // Inflate grows every side by the margin: a 100x100 window at (0,0) with margin 20
            // becomes 140x140 at (-20,-20).
            zoomedWindowBounds.Inflate(margin);

            if (zoomedWindowBounds.Contains(point))
            {
                // The check runs before Reset, so a run that has already passed the threshold
                // still reports true on the first inside sample.
                var answer = ShouldAbort();
                Reset();
                return answer;
            }
            // Only the first outside sample sets the time, so elapsed time counts from the start
            // of the run.
            if (_userStartedLookingOutside == null)
            {
                _userStartedLookingOutside = _dateTimeProvider.CurrentTime;
            }
                
            return ShouldAbort();
        }

        public void Reset()
        {
            _userStartedLookingOutside = null;
        }

        private bool ShouldAbort()
        {
            if (!_userStartedLookingOutside.HasValue)
            {
                return false;
            }
            // With a threshold of 500, gaze outside since t and now t+600 ms gives 600 >= 500,
            // which is true.
            return (_dateTimeProvider.CurrentTime - _userStartedLookingOutside.Value).TotalMilliseconds >= _zoomAbortThreshold;
        }
    }
}
