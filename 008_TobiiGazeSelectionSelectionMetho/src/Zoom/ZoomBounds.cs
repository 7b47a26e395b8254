using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.SelectionMethods.Zoom
{
    /// <summary>
    /// Tracks the working area from the display provider, places the zoom window inside it, and
    /// decides whether a gaze point may start a zoom.
    /// </summary>
    public class ZoomBounds : DisposableBase, IZoomBounds
    {
        private readonly IDisplayAreaProvider _areaProvider;
        private Rect _workingBounds;
        private readonly Dictionary<string, Rect> _restrictedAreas = new Dictionary<string, Rect>(); 
        
        public ZoomBounds(IDisplayAreaProvider areaProvider)
        {
            _areaProvider = areaProvider;
            _areaProvider.DisplayAreaChanged += DisplayAreaChangedHandler;
            UpdateWorkingBounds();
        }

        /// <summary>
        /// Area for zoom action.
        /// </summary>
        public Rect ZoomWindowBounds { get; private set; }

        /// <summary>
        /// Zoom window size.
        /// </summary>
        public Size ZoomWindowSize { get; set; }

        /// <summary>
        /// Working area.
        /// </summary>
        public Rect WorkingBounds
        {
            get { return _workingBounds; }
            private set
            {
                _workingBounds = value;
                // Raised on every assignment, including the one made in the constructor, even when
                // the value is unchanged.
                WorkingAreaChanged.Raise(this);
            }
        }

        /// <summary>
        /// How far outside zoom working area the gaze can be before the zoom aborts.
        /// </summary>
        public int BoundsMargin { get; set; }

        /// <summary>
        /// Event for when the working area has changed.
        /// </summary>
        public event System.EventHandler WorkingAreaChanged;

        public void AddRestrictedArea(string identifier, Rect area)
        {
            // A duplicate identifier is ignored, so the first area registered under a name is
            // kept.
            if (_restrictedAreas.ContainsKey(identifier))
            {
                return;
            }
            _restrictedAreas.Add(identifier, area);
        }

        public void RemoveRestrictedArea(string identifier)
        {
            if (!_restrictedAreas.ContainsKey(identifier))
            {
                return;
            }
            _restrictedAreas.Remove(identifier);
        }

        /// <summary>
        /// Returns true if given point is within the margin of the working area.
        /// </summary>
        /// <param name="point">Up for evaluation.</param>
        public bool WithinWorkingAreaMargin(DiuPoint point)
        {
            var workingArea = WorkingBounds;
            workingArea.Inflate(BoundsMargin, BoundsMargin);
            // Points beyond the working area plus the margin are always rejected.
            if (!workingArea.Contains(point.AsPoint()))
            {
                return false;
            }

            //We don't want to abort within restricted areas
            if (_restrictedAreas.Any(restrictedArea => restrictedArea.Value.Contains(point.AsPoint())))
            {
                return false;
            }

            // This check comes after the restricted-area test, so a restricted area inside the
            // working area still rejects.
            if (WorkingBounds.Contains(point.AsPoint()))
            {
                return true;
            }

            // In the margin, a point is rejected when a restricted area covers the edge it is
            // nearest to. For example, a point left of the area is rejected if a restricted area
            // contains the left edge at the same Y.
            if (point.X < WorkingBounds.Left && _restrictedAreas.Any(restrictedArea => restrictedArea.Value.Contains(WorkingBounds.Left, point.Y)))
            {
                return false;
            }

            if (point.X > WorkingBounds.Right && _restrictedAreas.Any(restrictedArea => restrictedArea.Value.Contains(WorkingBounds.Right, point.Y)))
            {
                return false;
            }

            if (point.Y < WorkingBounds.Top && _restrictedAreas.Any(restrictedArea => restrictedArea.Value.Contains(point.X, WorkingBounds.Top)))
            {
                return false;
            }

            if (point.Y > WorkingBounds.Bottom && _restrictedAreas.Any(restrictedArea => restrictedArea.Value.Contains(point.X, WorkingBounds.Bottom)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Places zoom area around a point.
        /// </summary>
        /// <param name="centerPoint">Coordinates fed to the ZoomSelectionMethod.</param>
        public void PlaceZoomWindowBoundsAround(DiuPoint centerPoint)
        {
            // width and height of the zoom window
            double width = ZoomWindowSize.Width;
            double left = centerPoint.X - (width / 2);

            double height = ZoomWindowSize.Height;
            double top = centerPoint.Y - (height / 2);

            double right = left + width;
            double bottom = top + height;

            //make sure zoom window won't go outside the screen
            if (top < WorkingBounds.Top) top = WorkingBounds.Top;
            if (left < WorkingBounds.Left) left = WorkingBounds.Left;
            // Shifting instead of clamping keeps the window size. For example, with a bottom edge
            // of 1080, a height of 300 and a center Y of 1000, top moves from 850 to 780. A window
            // larger than the working area ends up sticking out over the top or left.
            if (bottom > WorkingBounds.Bottom) top -= bottom - WorkingBounds.Bottom;
            if (right > WorkingBounds.Right) left -= right - WorkingBounds.Right;

            ZoomWindowBounds = new Rect(left, top, width, height);
        }

        /// <summary>
        /// Stops listening for display area changes.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            _areaProvider.DisplayAreaChanged -= DisplayAreaChangedHandler;
        }    

        /// <summary>
        /// Handles changed display area.
        /// </summary>
        private void DisplayAreaChangedHandler(object sender, DisplayAreaChangedEventArgs e)
        {
            UpdateWorkingBounds();
        }

        /// <summary>
        /// Updates working area bounds.
        /// </summary>
        private void UpdateWorkingBounds()
        {
            // Called from the constructor, so WorkingAreaChanged fires before any subscriber can
            // be attached.
            WorkingBounds = new Rect(_areaProvider.DiuLeft, _areaProvider.DiuTop, _areaProvider.DiuWidth, _areaProvider.DiuHeight);
        }
    }
}
