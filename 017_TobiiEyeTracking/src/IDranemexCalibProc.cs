using System;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// A calibration procedure: the points it shows and its steps
    /// </summary>
    public interface IDranemexCalibProc : IDranemexCalibProcEvents, IDisposable
    {
        void SetCalibPoints(Point2D[] points);

        void SetRecalibPoints(Point2D[] points);

        bool RandomizePoints { get; set; }

        bool UseManualStep { get; set; }

        void Start(bool isRecalibration);

        void Step();

        void Stop();

        IDranemexCalibData GetResult();
    }
}
