using System;
using System.Windows;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Platform;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Computes calibration planes. The tracker's coordinate system has its origin in the tracker,
    /// x to the right, y up and z towards the user, in mm.
    /// </summary>
    public static class CalibPlaneHelper
    {
        private const double MillimetersPerInch = 25.4;

        /// <summary>
        /// The screen of a 15 inch I-Series device (4:3), upright, its lower edge 25 mm above the
        /// integrated tracker.
        /// </summary>
        public static CalibPlane CalibPlaneI15
        {
            get { return CalculatePlane(15 * MillimetersPerInch * 0.8, 15 * MillimetersPerInch * 0.6, 0, 25, 0, 0, 0, 0, 0); }
        }

        /// <summary>
        /// The width and height (mm) of the screen the plane describes.
        /// </summary>
        public static Size GetScreenSizeFromCalibPlane(CalibPlane calibPlane)
        {
            if (calibPlane == null)
                throw new InvalidOperationException("There is no calibration plane.");

            double width = Distance(calibPlane.UpperLeftX, calibPlane.UpperLeftY, calibPlane.UpperLeftZ,
                                    calibPlane.UpperRightX, calibPlane.UpperRightY, calibPlane.UpperRightZ);
            double height = Distance(calibPlane.LowerLeftX, calibPlane.LowerLeftY, calibPlane.LowerLeftZ,
                                     calibPlane.UpperLeftX, calibPlane.UpperLeftY, calibPlane.UpperLeftZ);
            return new Size(width, height);
        }

        /// <summary>
        /// The plane of a screen set up around a separate tracker.
        /// </summary>
        /// <param name="screenSize">Screen diagonal (inches); the aspect is the primary screen's.</param>
        /// <param name="distance">How far (mm) the screen's lower edge is behind the tracker.</param>
        /// <param name="height">How high (mm) the screen's lower edge is above the tracker.</param>
        /// <param name="angle">Tilt of the screen from upright (degrees, top leaning back).</param>
        /// <param name="mountOffsetX">Where the tracker is (mm) relative to that position, to the right.</param>
        /// <param name="mountOffsetY">Where the tracker is (mm) relative to that position, up.</param>
        /// <param name="mountOffsetZ">Where the tracker is (mm) relative to that position, towards the user.</param>
        /// <param name="mountAngle">Tilt of the tracker (degrees, looking up).</param>
        public static CalibPlane CalculateCalibPlane(double screenSize, double distance, double height, double angle,
            double mountOffsetX, double mountOffsetY, double mountOffsetZ, double mountAngle)
        {
            var pixels = System.Windows.Forms.Screen.PrimaryScreen != null
                ? System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size
                : new System.Drawing.Size(16, 9);
            double diagonal = screenSize * MillimetersPerInch;
            double pixelDiagonal = Math.Sqrt((double)pixels.Width * pixels.Width + (double)pixels.Height * pixels.Height);
            double width = diagonal * pixels.Width / pixelDiagonal;
            double screenHeight = diagonal * pixels.Height / pixelDiagonal;

            return CalculatePlane(width, screenHeight, distance, height, angle, mountOffsetX, mountOffsetY, mountOffsetZ, mountAngle);
        }

        /// <summary>
        /// The plane of a platform whose screen and tracker are built together, or null when the
        /// platform has none.
        /// </summary>
        public static CalibPlane GetKnownCalibPlane(PlatformInfo platformInfo, EyeTrackerInfo eyeTrackerInfo)
        {
            if (platformInfo == null)
                return null;

            switch (platformInfo.PlatformType)
            {
                case PlatformType.ISeries:
                case PlatformType.ISeriesPlus:
                case PlatformType.CSeries:
                case PlatformType.CSeriesPlus:
                    return CalibPlaneI15;
                default:
                    return null;
            }
        }

        private static CalibPlane CalculatePlane(double width, double screenHeight, double distance, double height, double angle,
            double mountOffsetX, double mountOffsetY, double mountOffsetZ, double mountAngle)
        {
            double tilt = angle * Math.PI / 180;
            double lowerY = height, lowerZ = -distance;
            double upperY = lowerY + screenHeight * Math.Cos(tilt);
            double upperZ = lowerZ - screenHeight * Math.Sin(tilt);

            var plane = new CalibPlane();
            double mount = -mountAngle * Math.PI / 180;
            Place(-width / 2 - mountOffsetX, lowerY - mountOffsetY, lowerZ - mountOffsetZ, mount, out double x, out double y, out double z);
            plane.LowerLeftX = x; plane.LowerLeftY = y; plane.LowerLeftZ = z;
            Place(-width / 2 - mountOffsetX, upperY - mountOffsetY, upperZ - mountOffsetZ, mount, out x, out y, out z);
            plane.UpperLeftX = x; plane.UpperLeftY = y; plane.UpperLeftZ = z;
            Place(width / 2 - mountOffsetX, upperY - mountOffsetY, upperZ - mountOffsetZ, mount, out x, out y, out z);
            plane.UpperRightX = x; plane.UpperRightY = y; plane.UpperRightZ = z;
            return plane;
        }

        /// <summary>
        /// Rotates the point about the x axis by the angle (radians).
        /// </summary>
        private static void Place(double x, double y, double z, double angle, out double rx, out double ry, out double rz)
        {
            rx = x;
            ry = y * Math.Cos(angle) - z * Math.Sin(angle);
            rz = y * Math.Sin(angle) + z * Math.Cos(angle);
        }

        private static double Distance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) + (z2 - z1) * (z2 - z1));
        }
    }
}
