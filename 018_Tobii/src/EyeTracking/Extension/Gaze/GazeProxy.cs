using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Extension.Gaze
{
    /// <summary>
    /// Calibration access of the gaze SDK trackers.
    /// </summary>
    public static class GazeProxy
    {
        /// <summary>
        /// The calibration's samples per shown point and eye, the valid ones only; target points are
        /// those with samples of both eyes, rounded to 4 decimals as the DRANEMEX protocol does.
        /// </summary>
        public static IDranemexCalibData GetCalibrationData(Tobii.Gaze.Core.Calibration calibration)
        {
            if (calibration == null)
            {
                throw new ArgumentNullException("calibration");
            }

            var left = new Dictionary<Point2D, IList<Point2D>>();
            var right = new Dictionary<Point2D, IList<Point2D>>();
            foreach (var item in calibration.GetCalibrationPointData())
            {
                var target = new Point2D(Math.Round(item.TruePosition.X, 4), Math.Round(item.TruePosition.Y, 4));
                if (item.LeftStatus > 0)
                {
                    Add(left, target, new Point2D(item.LeftMapPosition.X, item.LeftMapPosition.Y));
                }
                if (item.RightStatus > 0)
                {
                    Add(right, target, new Point2D(item.RightMapPosition.X, item.RightMapPosition.Y));
                }
            }
            return new GazeCalibData(left.Keys.Intersect(right.Keys).ToList(), left, right);
        }

        private static void Add(IDictionary<Point2D, IList<Point2D>> data, Point2D target, Point2D point)
        {
            IList<Point2D> points;
            if (!data.TryGetValue(target, out points))
            {
                points = new List<Point2D>();
                data.Add(target, points);
            }
            points.Add(point);
        }
    }
}
