/*
 * Summarizes the gaze samples collected for one calibration target. The constructor scales
 * normalized points to screen size, using the size derived from the calibration plane. It then
 * computes the mean position, the distance from that mean to the target, and the per-axis sample
 * standard deviation. All results are computed once, and only when enough samples exist. Otherwise
 * every result getter throws, so callers must check HasSufficientData before reading any of them.
 */
namespace Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Tobii.EyeTracking.Utilities;
    using Tobii.QuavaRia.Common;

    public class CalibResultDataPointDetails
    {
        private double _distance;
        private Point2D _targetPos = new Point2D(0, 0);
        private Point2D _averagePos = new Point2D(0, 0);
        private Point2D _stdDev = new Point2D(0, 0);

        /// <summary>
        /// A null data collection throws. With too few samples no statistics are computed, and the
        /// object only reports HasSufficientData as false.
        /// </summary>
        internal CalibResultDataPointDetails(Point2D targetPoint, ICollection<Point2D> data, CalibPlane calibPlane, int sufficientDataLimit)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The comparison is inclusive: with a limit of 3, exactly 3 samples count as
            // sufficient, while 2 samples skip every calculation below.
            this.HasSufficientData = data.Count >= sufficientDataLimit;

            if (this.HasSufficientData)
            {
                // Target and samples are scaled by the same size, so the distance and deviation
                // come out in the units of that size rather than in normalized units.
                Size screenSize = CalibPlaneHelper.GetScreenSizeFromCalibPlane(calibPlane);
                var displayData = this.ToDisplayPosition(data, screenSize.Width, screenSize.Height);
                this.TargetPos = this.ToDisplayPosition(targetPoint, screenSize.Width, screenSize.Height);
                this.AveragePos = GetAverage(displayData);
                // This is the Euclidean distance between the mean and the target. For example, a
                // target at (100,50) and a mean at (103,54) give sqrt(9+16) = 5.
                this.DistanceAverageToTargetPos = Math.Sqrt(Math.Pow(this.TargetPos.X - this.AveragePos.X, 2) + Math.Pow(this.TargetPos.Y - this.AveragePos.Y, 2));
                // This must run after AveragePos is set, because the deviation is measured around
                // that mean.
                this.StdDeviation = GetStandardDeviation(displayData, this.AveragePos);
            }
        }

        /// <summary>
        /// Set only in the constructor. It gates all four result getters through
        /// CheckSufficientData.
        /// </summary>
        public bool HasSufficientData { get; private set; }

        public Point2D TargetPos
        {
            get
            {
                this.CheckSufficientData();

                return this._targetPos;
            }

            private set
            {
                _targetPos = value;
            }
        }

        public Point2D AveragePos
        {
            get
            {
                this.CheckSufficientData();

                return this._averagePos;
            }

            private set
            {
                _averagePos = value;
            }
        }

        public double DistanceAverageToTargetPos
        {
            get
            {
                this.CheckSufficientData();

                return this._distance;
            }

            private set
            {
                _distance = value;
            }
        }

        public Point2D StdDeviation
        {
            get
            {
                this.CheckSufficientData();

                return this._stdDev;
            }

            private set
            {
                _stdDev = value;
            }
        }

        private static Point2D GetAverage(ICollection<Point2D> data)
        {
            return new Point2D(
                data.Average(x => x.X),
                data.Average(x => x.Y));
        }

        /// <summary>
        /// Computes the sample variance per axis, dividing by n-1. With fewer than two samples it
        /// returns default(Point2D), which avoids dividing by zero. For X values 1 and 3 the mean
        /// is 2, so the X variance is (1+1)/1 = 2.
        /// </summary>
        private static Point2D GetVariance(ICollection<Point2D> data, Point2D average)
        {
            if (data.Count < 2)
            {
                return default(Point2D);
            }

            double xTemp = 0;
            double yTemp = 0;
            foreach (Point2D p in data)
            {
                xTemp += Square(p.X - average.X);
                yTemp += Square(p.Y - average.Y);
            }

            return new Point2D(xTemp / (data.Count - 1), yTemp / (data.Count - 1));
        }

        /// <summary>
        /// Takes the square root of each axis separately, so the X and Y spreads stay independent
        /// rather than being combined into one radius.
        /// </summary>
        private static Point2D GetStandardDeviation(ICollection<Point2D> data, Point2D average)
        {
            Point2D variance = GetVariance(data, average);

            return new Point2D(
                Math.Sqrt(variance.X),
                Math.Sqrt(variance.Y));
        }

        private ICollection<Point2D> ToDisplayPosition(IEnumerable<Point2D> normalizedPoints, double displayWidth, double displayHeight)
        {
            var displayPoints = new List<Point2D>();
            foreach (Point2D p in normalizedPoints)
            {
                displayPoints.Add(this.ToDisplayPosition(p, displayWidth, displayHeight));
            }

            return displayPoints;
        }

        /// <summary>
        /// Scales the point with no offset. For example, (0.5,0.25) on a 1920x1080 size maps to
        /// (960,270).
        /// </summary>
        private Point2D ToDisplayPosition(Point2D normalizedPoint, double displayWidth, double displayHeight)
        {
            return new Point2D(
                normalizedPoint.X * displayWidth,
                normalizedPoint.Y * displayHeight);
        }

        /// <summary>
        /// Throws NotSupportedException when the constructor found too few samples. It is the
        /// shared guard for every result getter.
        /// </summary>
        private void CheckSufficientData()
        {
            if (!this.HasSufficientData)
            {
                throw new NotSupportedException("The data point does not have sufficient data");
            }
        }

        private static double Square(double x)
        {
            return x * x;
        }
    }
}
