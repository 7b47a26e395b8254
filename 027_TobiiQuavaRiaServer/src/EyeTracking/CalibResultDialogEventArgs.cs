/*
 * Packages a CalibrationResult for a result dialog. The constructor copies the eye flags, target
 * points and grade, and rewraps each eye's per-target sample lists as sequences. Only
 * IsInteractive and PointsForRecalibration stay writable afterwards, so a handler can pass
 * recalibration targets back through the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class CalibResultDialogEventArgs : EventArgs
    {
        public CalibResultDialogEventArgs(bool isInteractive, CalibrationResult calibResultData)
        {
            IsInteractive = isInteractive;
            IsOneEyed = calibResultData.IsOneEyed;
            DetectedEye = calibResultData.DetectedEye;
            CalibPoints = calibResultData.CalibPoints;
            // ToDictionary builds a new outer dictionary, but AsEnumerable does not copy the inner
            // sample lists; it only exposes them as sequences.
            DataLeftEye = calibResultData.DataLeftEye.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.AsEnumerable());
            DataRightEye = calibResultData.DataRightEye.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.AsEnumerable());
            Grade = calibResultData.Grade;
        }

        public bool IsInteractive { get; set; }

        public Point[] PointsForRecalibration { get; set; }

        public bool IsOneEyed { get; private set; }
        public Eye DetectedEye { get; private set; }
        public IEnumerable<Point> CalibPoints { get; private set; }
        public Dictionary<Point, IEnumerable<Point>> DataLeftEye { get; private set; }
        public Dictionary<Point, IEnumerable<Point>> DataRightEye { get; private set; }
        public int Grade { get; private set; }
    }
}
