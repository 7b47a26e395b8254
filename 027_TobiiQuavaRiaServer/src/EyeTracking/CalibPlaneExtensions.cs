using System;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Extensions for the data contract class CalibPlane containing a lower left, upper left, and
    /// upper right point for the screen plane in 3D. In the Tobii Eye Control System, the plane is
    /// in the coordinate system of the connected eye tracker.
    /// </summary>
    public static class CalibPlaneExtensions
    {
        // Compares two CalibPlanes using the supplied tolerance to do rounded equality comparison.
        // Tolerance should be positive. If it's negative, its absolute value will be used.

        /// <summary>
        /// Returns true if the specified CalibPlanes are rounded equal.
        /// </summary>
        /// <param name="calibPlaneA">A CalibPlane to compare.</param>
        /// <param name="calibPlaneB">A CalibPlane to compare.</param>
        /// <param name="tolerance">The rounded tolerance (positive) used for rounded equality
        /// (the absolute value of a negative value will be used instead).</param>
        /// <returns>Returns true if the CalibPlanes are rounded equal.</returns>
        ///
        /// <remarks>
        /// The argument, <i>tolerance</i>, is a positive value specifying the allowed difference
        /// between these values which allows for them to still be considered equal.
        /// </remarks>
        public static bool RoundedEquality(this CalibPlane calibPlaneA, CalibPlane calibPlaneB, double tolerance)
        {
            // Tolerance is inclusive, so a difference exactly equal to it still counts as equal.
            // Example: with tolerance 0.5, coordinates 10.0 and 10.5 match but 10.0 and 10.6 do
            // not. A NaN coordinate never matches.
            return (Math.Abs(calibPlaneA.LowerLeftX - calibPlaneB.LowerLeftX) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.LowerLeftY - calibPlaneB.LowerLeftY) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.LowerLeftZ - calibPlaneB.LowerLeftZ) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.UpperLeftX - calibPlaneB.UpperLeftX) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.UpperLeftY - calibPlaneB.UpperLeftY) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.UpperLeftZ - calibPlaneB.UpperLeftZ) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.UpperRightX - calibPlaneB.UpperRightX) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.UpperRightY - calibPlaneB.UpperRightY) <= Math.Abs(tolerance)) &&
                   (Math.Abs(calibPlaneA.UpperRightZ - calibPlaneB.UpperRightZ) <= Math.Abs(tolerance));
        }
    }
}
