/*
 * Turns a stream of gaze coordinates into one selection point by averaging them. BeginSelection
 * empties the buffer and subscribes to the coordinate provider. Each incoming coordinate is
 * buffered until PointsToAverage is reached. The handler then unsubscribes, marks the averaged
 * point on the optional click marker and raises SelectionDone with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.SelectionMethods.ClickMarker;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Windows = System.Windows;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.SelectionMethods.DirectSelection
{
    public class DirectSelectionMethod
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IClickMarker _clickMarker;
        private readonly List<Windows.Point> _buffer;
        public event EventHandler<SelectionDoneEventArgs> SelectionDone;
        public event EventHandler<SelectionAbortedEventArgs> SelectionAborted;

        public DirectSelectionMethod(ICoordinateProvider coordinateProvider, ISettingsStore settingsStore)
            : this(coordinateProvider, new ClickMarkerController(settingsStore))
        {
        }


        /// <summary>
        /// The click marker may be null, which skips marking but still raises SelectionDone.
        /// </summary>
        public DirectSelectionMethod(ICoordinateProvider coordinateProvider, IClickMarker clickMarker)
        {
            _coordinateProvider = coordinateProvider;
            _clickMarker = clickMarker;
            _buffer = new List<Windows.Point>();
        }


        /// <summary>
        /// At zero or one, the first coordinate alone completes the selection, because the count
        /// check runs after the point is added.
        /// </summary>
        public int PointsToAverage { get; set; }


        public void BeginSelection()
        {
            _buffer.Clear();
            _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
        }


        protected virtual void OnSelectionDone(SelectionDoneEventArgs e)
        {
            // Copying the delegate first means a subscriber detaching between the null check and
            // the call cannot cause a null invocation.
            var handler = SelectionDone;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        protected virtual void OnSelectionAborted(SelectionAbortedEventArgs e)
        {
            var handler = SelectionAborted;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            var point = new Windows.Point(e.Coordinate.X, e.Coordinate.Y);

            _buffer.Add(point);

            // Worked example with PointsToAverage 3: (10, 20), (12, 22) and (14, 24) average to
            // (12, 22).
            if (_buffer.Count < PointsToAverage)
            {
                return;
            }

            double averageX = _buffer.Average(p => p.X);
            double averageY = _buffer.Average(p => p.Y);
            var averagePoint = new DiuPoint(averageX, averageY);

            // Unsubscribing before notifying means later coordinates are ignored until
            // BeginSelection is called again, which also clears the old samples.
            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;

            if (_clickMarker != null)
            {
                _clickMarker.Mark(averagePoint);
            }

            OnSelectionDone(new SelectionDoneEventArgs(averagePoint));
        }
    }
}
