/*
 * Builds vertical divider lines clipped to a parent overlay polygon and keeps them in an
 * observable collection. Each divider starts as a vertical line at the given x that runs from 0 to
 * the display height in DIU. That line is intersected with the parent polygon, and only a result
 * of exactly two crossing points becomes a segment between them. Clear removes all dividers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class OverlayAreaDividingBorders
    {
        #region fields

        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly IList<Point> _parentOverlayAreaVisibleGeometry;

        #endregion
        
        #region Constructors

        public OverlayAreaDividingBorders(IDisplayAreaProvider displayAreaProvider, IList<Point> parentOverlayAreaVisibleGeometry)
        {
            _displayAreaProvider = displayAreaProvider;
            _parentOverlayAreaVisibleGeometry = parentOverlayAreaVisibleGeometry;
            Dividers = new ObservableCollection<Geometry>();
        }

        #endregion

        #region Public Properties

        public ObservableCollection<Geometry> Dividers { get; private set; }

        #endregion

        /// <summary>
        /// A divider is added even when it is Geometry.Empty, so the collection grows by one on
        /// every call.
        /// </summary>
        public void AddDivider(int xPosition)
        {
            Geometry divider = CreateDivider(xPosition);
            Dividers.Add(divider);
        }
        
        public void Clear()
        {
            Dividers.Clear();
        }
        
        private Geometry CreateDivider(int xPosition)
        {
            Geometry divider = Geometry.Empty;
            
            var left = new Line() { X1 = xPosition, X2 = xPosition, Y1 = 0, Y2 = _displayAreaProvider.DiuHeight};
            var polygonIntersecion = new PolygonIntersection(left, _parentOverlayAreaVisibleGeometry);
            // Any intersection count other than two leaves the divider as Geometry.Empty.
            if (polygonIntersecion.Intersections.Count == 2)
            {
                divider = new LineGeometry(polygonIntersecion.Intersections[0], polygonIntersecion.Intersections[1]);
            }
            return divider;
        }
    }
}
