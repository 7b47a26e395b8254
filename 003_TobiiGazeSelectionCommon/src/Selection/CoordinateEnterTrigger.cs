using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Selection
{
    /// <summary>
    /// Fires an action when a coordinate enters the associated element
    /// </summary>
    public class CoordinateEnterTrigger : CoordinateTriggerBase
    {
        /// <summary>
        /// Check if a given coordinate lies inside the associated object
        /// </summary>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        protected override bool CheckCoordinate(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint coordinate)
        {
            if (AssociatedObject.IsEnabled && AssociatedObject.IsVisible)
            {
                // Subscribing here, on the first coordinate received, means the starvation trigger
                // is only hooked up while coordinates are arriving.
                SubscribeToStarvationTriggerIfNotAlreadySubscribed();

                var screenPoint = coordinate.ToPixelPoint().ToPoint();
                var shape = AssociatedObject as Shape;

                var isAbove = AssociatedObject.IsVisible && TriggerArea.Contains(screenPoint);

                // If shape is a shape and not a Rectangle, the fill region must also contain the coordinate
                if (isAbove && shape != null && !(shape is Rectangle))
                {
                    var point = AssociatedObject.PointFromScreen(screenPoint);
                    var paddedGeometry = PadCoordinate(point);

                    // Padded geometry should not intersect shape, unless lies completely inside
                    isAbove &= (shape.RenderedGeometry.FillContains(point) ||
                                !shape.RenderedGeometry.FillContainsWithDetail(paddedGeometry).Equals(
                                    IntersectionDetail.Empty));
                }


                if (!isAbove) return false;
                if (ParentWindow == null) return false;

                // Treat transparent windows as normal windows. 
                // This check can not be performed with hit test when transparent windows are in Z-order.
                if (ParentWindow.AllowsTransparency && ParentWindow.Background == Brushes.Transparent)
                {
                    return true;
                }


                var hwnd = GetHitTestWindowHandle(coordinate, ParentWindow);

                // The gaze is over the element only when the top window under the point is this
                // element's window, so overlapping windows block it.
                if (ParentWindowInteropHelper.Handle != GetTopmostParentWindowHandle(hwnd)) return false;

                return true;
            }
            else
            {
                // If the object is no longer attachedd, detach the behavior (Clear the references and event listeners)
                if (PresentationSource.FromVisual(AssociatedObject) == null)
                {
                    OnDetaching();
                }
                return false;
            }
        }

        /// <summary>
        /// Called if the no more coordinates are received from the coordinate provider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void StarvationTriggerOnTriggered(object sender, TriggeredEventArgs e)
        {
            // After starvation, the next coordinate inside the element fires again even though the
            // gaze never left.
            ShouldTriggerOnNextOkCoordinates = true;
        }
    }
}
