using System.Diagnostics.CodeAnalysis;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    /// <summary>
    /// Extensions methods for the IMetroHelper interface.
    /// Some method doesn't quite fit into the logical definition of the IMetroHelper so we can add extension methods here instead
    /// to give them the appearence of being instance methods in a convenient way.
    /// </summary>
    public static class IMetroHelperExtensions
    {
        /// <summary>
        /// Returns true if gaze selection can grab the active Metro App at a point.
        /// </summary>
        /// <param name="metroHelper">The Metro helper.</param>
        /// <param name="diuPoint">The diu point.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No means to validate types outside our assemblies."), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "No means to validate types outside our assemblies.")]
        public static bool CanGrabAppAtPoint(this IMetroHelper metroHelper, DiuPoint diuPoint)
        {
            // The app can be grabbed only where the immersive background is not showing. The point
            // is converted from diu to pixels first because the check works in pixel coordinates.
            return !metroHelper.IsImmersiveBackgroundVisibleAtPoint(diuPoint.ToPixelPoint());
        }
    }
}
