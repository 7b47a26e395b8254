using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Selection
{
    /// <summary>
    /// Fires an action when a coordinates leaves the associated element.
    /// </summary>
    public class CoordinateLeaveTrigger : CoordinateTriggerBase
    {
        /// <summary>
        /// Create a new coordinate leave trigger.
        /// </summary>
        public CoordinateLeaveTrigger()
        {
            // May not be triggered initially
            ShouldTriggerOnNextOkCoordinates = false;
        }

        /// <summary>
        /// Check if a given coordinate lies inside the associated object
        /// </summary>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        protected override bool CheckCoordinate(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint coordinate)
        {
            if (AssociatedObject.IsEnabled && AssociatedObject.IsVisible)
            {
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

                // The leave check is the enter check negated: true means the coordinate is outside
                // the element.
                if (!isAbove) return true;
                if (ParentWindow == null) return true;

                // Treat transparent windows as normal windows. 
                // This check can not be performed with hit test when transparent windows are in Z-order.
                if (ParentWindow.AllowsTransparency && ParentWindow.Background == Brushes.Transparent)
                {
                    return false;
                }


                var hwnd = GetHitTestWindowHandle(coordinate, ParentWindow);

                if (ParentWindowInteropHelper.Handle != GetTopmostParentWindowHandle(hwnd)) return true;

                return false;
            }
            else
            {
                // If the object is no longer attachedd, detach the behavior (Clear the references and event listeners)
                if (PresentationSource.FromVisual(AssociatedObject) == null)
                {
                    OnDetaching();
                }
                return true;
            }
        }

        protected override void OnDetaching()
        {
            // Fires a pending leave before detaching, so an element removed while looked at still
            // gets its leave action.
            Trigger();
            base.OnDetaching();
        }

        /// <summary>
        /// Called if the no more coordinates are received from the coordinate provider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void StarvationTriggerOnTriggered(object sender, TriggeredEventArgs e)
        {
            // When coordinates stop arriving the gaze counts as having left.
            Trigger();
        }
    }
}
