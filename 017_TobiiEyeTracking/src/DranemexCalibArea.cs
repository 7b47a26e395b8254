using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking {
    /// <summary>
    ///   Calibration area and coordinate transformation. Calibration points and other coordinates are specified
    ///   using normalized values (0-1). A DranemexCalibArea maps normalized coordinates onto a rectangle on the
    ///   application window. The DranemexCalibArea has normalized values (0-1) in all dimensions.
    /// </summary>
    public sealed class DranemexCalibArea {
        private readonly Rect _calibArea;

        /// <summary>
        ///   Creates a DranemexCalibArea instance of the supplied calibration area.
        /// </summary>
        /// <param name="calibArea">The calibration area to use (normalized coordinates).</param>
        public DranemexCalibArea(Rect calibArea) {
            var isValid =
                    0.0 <= calibArea.X && calibArea.X <= 1.0 &&
                    0.0 <= calibArea.Y && calibArea.Y <= 1.0 &&
                    0.0 <= calibArea.Width && calibArea.Width <= 1.0 &&
                    0.0 <= calibArea.Height && calibArea.Height <= 1.0 &&
                    calibArea.X + calibArea.Width <= 1.0 &&
                    calibArea.Y + calibArea.Height <= 1.0;

            if (!isValid) {
                throw new ArgumentException("Invalid calibration area");
            }

            _calibArea = calibArea;
        }

        /// <summary>
        ///   Transforms the provided calibration points (in normalized coordinates) according to
        ///   the configure calibration area.
        /// </summary>
        /// <param name="points">The points to transform (normalized coordinates).</param>
        /// <returns>Transformed points (normalized coordinates).</returns>
        public IEnumerable<Point2D> GetAdjustedPoints(IEnumerable<Point2D> points) {
            if (points.Select(point => 0.0 <= point.X && point.X <= 1.0 && 0.0 <= point.Y && point.Y <= 1.0).Any(isValid => !isValid)) {
                throw new ArgumentException("Invalid calibration point values");
            }

            return points.Select(point => new Point2D(
                    Math.Round(_calibArea.X + point.X * _calibArea.Width, 4),
                    Math.Round(_calibArea.Y + point.Y * _calibArea.Height, 4)))
                .ToList();
        }
    }
}
