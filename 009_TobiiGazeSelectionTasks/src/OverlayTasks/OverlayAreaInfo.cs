/*
 * Describes one selectable overlay area: its visible polygon, its hit-test polygon (which defaults
 * to the visible one), the task to run, an icon name and position, and the opacity used when
 * selected. HitTest first trims the hit-test polygon at a vertical limit that lies the taskbar
 * width plus a margin away from the docked taskbar. It keeps only the part away from the taskbar
 * and caches that trimmed polygon until the display width or dock side changes. Containment uses
 * an even-odd crossing test. Contains tests the untrimmed region, while HitTest tests the trimmed
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class OverlayAreaInfo
    {
        /// <summary>
        /// Cache of the trimmed hit-test polygon. It is rebuilt only when the integer-truncated
        /// width or the dock side passed to HitTest differs from the previous call.
        /// </summary>
        internal class AdjustedRegion
        {
            private readonly double _marginToTaskbar;
            private readonly IList<Point> _region;
            private int _displayAreaWidth;
            private TaskbarDockSide? _taskbarDockSide;
            private IList<Point> _adjustedRegion;

            public AdjustedRegion(IList<Point> region, double marginToTaskbar)
            {
                _region = region;
                // The first HitTest always rebuilds, because _taskbarDockSide starts as null.
                _adjustedRegion = region;
                _marginToTaskbar = marginToTaskbar;
            }

            public bool HitTest(Point point, double displayAreaWidth, TaskbarDockSide taskbarDockSide)
            {
                // Truncation makes widths such as 1919.4 and 1919.9 share one cached result.
                var roundedDisplayAreaWidth = (int) displayAreaWidth;
                if (_displayAreaWidth != roundedDisplayAreaWidth || !_taskbarDockSide.HasValue || _taskbarDockSide.Value != taskbarDockSide)
                {
                    _displayAreaWidth = roundedDisplayAreaWidth;
                    _taskbarDockSide = taskbarDockSide;
                    // CreateAdjustedGeometry reads the dock side and taskbar width from
                    // SettingsStore.Instance itself. The dock side passed in only decides when to
                    // rebuild, and a change to the stored taskbar width alone does not cause a
                    // rebuild.
                    _adjustedRegion = CreateAdjustedGeometry(_region.ToList(), displayAreaWidth, _marginToTaskbar);
                }
                return RegionContains(_adjustedRegion, point);
            }
        }

        /// <summary>
        /// Marker for an unset icon coordinate. IsValidCoordinate treats any negative value as
        /// unset.
        /// </summary>
        public const int UnsetCoordinate = -1;
        private readonly AdjustedRegion _adjustedHitTestRegion;
        private readonly ISettingsStore _settingsStore;

        public OverlayAreaInfo(IList<Point> geometry, IList<Point> hitTestRegion, IOverlayTask task, string iconName, Point iconPosition, double selectedOpacity, ISettingsStore settingsStore)
        {
            _settingsStore = settingsStore;
            // The margin is read once, so later changes to this setting do not affect this
            // instance.
            var marginToTaskbar = _settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.InvisibleOverlayFromTaskbarMargin);
            OverlayGeometry = geometry;
            HitTestRegion = hitTestRegion;
            _adjustedHitTestRegion = new AdjustedRegion(HitTestRegion, marginToTaskbar);
            OverlayTask = task;
            IconName = iconName;
            IconPosition = iconPosition;
            SelectedOpacity = selectedOpacity;
        }

        /// <summary>
        /// Overload without an icon position; it uses UnsetPosition, which is (-1, -1).
        /// </summary>
        public OverlayAreaInfo(IList<Point> geometry, IList<Point> hitTestRegion, IOverlayTask task, string iconName, double selectedOpacity, ISettingsStore settingsStore) : this(geometry, hitTestRegion, task, iconName, UnsetPosition, selectedOpacity, settingsStore)
        {
        }

        /// <summary>
        /// The same list serves as both the visible geometry and the hit-test region.
        /// </summary>
        public OverlayAreaInfo(IList<Point> geometry, IOverlayTask task, string iconName, Point iconPosition, double selectedOpacity, ISettingsStore settingsStore) : this(geometry, geometry, task, iconName, iconPosition, selectedOpacity, settingsStore)
        {
        }

        public OverlayAreaInfo(IList<Point> geometry, IOverlayTask task, string iconName, double selectedOpacity, ISettingsStore settingsStore) : this(geometry, geometry, task, iconName, selectedOpacity, settingsStore)
        {
        }

        public static Point UnsetPosition
        {
            get { return new Point(UnsetCoordinate, UnsetCoordinate); }
        }

        #region Public Properties

        public IList<Point> OverlayGeometry { get; private set; }

        public IList<Point> HitTestRegion { get; private set; }

        public IOverlayTask OverlayTask { get; private set; }

        public string IconName { get; private set; }

        public Point IconPosition { get; private set; }

        public double SelectedOpacity { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Zero counts as valid; only negative values mean unset.
        /// </summary>
        public static bool IsValidCoordinate(double coordinate)
        {
            return coordinate >= 0;
        }

        /// <summary>
        /// Walks each edge P0 to P1, emits P0, and adds the crossing point when the edge crosses x
        /// = limit; it then keeps only the points on the side away from the taskbar. Example with
        /// Left dock and limit 110, square (0,0),(200,0),(200,50),(0,50): the walk emits
        /// (0,50),(0,0),(110,0),(200,0),(200,50),(110,50), and filtering X &gt;= 110 leaves
        /// (110,0),(200,0),(200,50),(110,50).
        /// </summary>
        public static Point[] CreateAdjustedGeometry(IList<Point> points, double displayAreaWidth, double marginToTaskbar)
        {
            var dockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
            var adjustedLimit = SettingsStore.Instance.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth) + marginToTaskbar;
            // For Left dock the limit is measured from the left edge. Otherwise it is measured
            // from the right: width 1920, taskbar 100 and margin 10 give 1810.
            var limit = dockSide == TaskbarDockSide.Left ? adjustedLimit : displayAreaWidth - adjustedLimit;
            var pointCount = points.Count();

            var adjustedPoints = new List<Point>();

            // The modulo wrap makes the first edge run from the last vertex to the first, so the
            // polygon is closed. An empty list yields an empty array.
            foreach (var startAndEndPoint in points.Select((p1, i) =>
                                                      new
                                                          {
                                                              P0 = points[((i - 1 + pointCount) % pointCount)],
                                                              P1 = p1
                                                          }))
            {
                // We are looking at the line from startAndEndPoint.P0 to startAndEndPoint.P1 and asks, does that cross the vertical limit? 
                // If it does we will add a new adjusted point where the line will cross the limit

                // First add the starting point
                adjustedPoints.Add(startAndEndPoint.P0);

                var p0 = startAndEndPoint.P0;
                var p1 = startAndEndPoint.P1;

                // Our line in the form of a regular function wil be defined by y = ax + b:
                // x = (y - b) / a
                // y = ax + b

                double deltaX = p1.X - p0.X;
                double deltaY = p1.Y - p0.Y;

                // A vertical edge adds no crossing point, but its start point has already been
                // added above.
                bool parallellWithLimit = Math.Abs(deltaX) < 0.001;
                if (parallellWithLimit)
                {
                    // We are parallell or close to parallell with the limit, adding the adjusted point will produce bad values due to divition by zero.
                    continue;
                }

                var a = deltaY/deltaX;
                // The y value of the edge's line at x = limit.
                double y = a*(limit - p0.X) + p0.Y;

                // These four checks drop crossings that fall outside the segment's bounding box. A
                // crossing that lies exactly on an endpoint's x or y still passes.
                if (y > p0.Y && y > p1.Y)
                    continue;

                if (y < p0.Y && y < p1.Y)
                    continue;

                if (limit > p0.X && limit > p1.X)
                    continue;

                if (limit < p0.X && limit < p1.X)
                    continue;

                // Looks like we crossed the limit, create the adjusted point and add it
                var adjustedPoint = new Point(limit, y);
                adjustedPoints.Add(adjustedPoint);
            }

            // The comparison is inclusive, so the crossing points (X == limit) survive on either
            // dock side.
            return adjustedPoints.Where(point => dockSide == TaskbarDockSide.Left ? point.X >= limit : point.X <= limit)
                                 .ToArray();
        }

        /// <summary>
        /// Even-odd test that toggles a flag for each edge straddling the point's Y whose crossing
        /// x lies right of the point. The straddle test is half-open, so a shared vertex counts
        /// once, and it ensures P0.Y != P1.Y before the division. An empty region returns false.
        /// </summary>
        public static bool RegionContains(IList<Point> region, Point point)
        {
            var pointCount = region.Count();
            return region.Select((p1, i) =>
                                 new
                                     {
                                         P0 = region[(i - 1 + pointCount)%pointCount],
                                         P1 = p1
                                     })
                         .Where(v => (v.P1.Y > point.Y && v.P0.Y <= point.Y || v.P1.Y <= point.Y && v.P0.Y > point.Y) &&
                                     (point.X < (v.P0.X - v.P1.X)*(point.Y - v.P1.Y)/(v.P0.Y - v.P1.Y) + v.P1.X))
                         .Aggregate(false, (current, v) => !current);
        }

        public bool HitTest(Point point, double displayAreaWidth, TaskbarDockSide taskbarDockSide)
        {
            return _adjustedHitTestRegion.HitTest(point, displayAreaWidth, taskbarDockSide);
        }

        /// <summary>
        /// Tests the untrimmed HitTestRegion, unlike HitTest.
        /// </summary>
        public bool Contains(Point point)
        {
            return RegionContains(HitTestRegion, point);
        }

        #endregion
    }
}
