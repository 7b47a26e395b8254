using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's current calibration changed.
    /// </summary>
    public class CalibrationChangedEventArgs : EventArgs
    {
        public CalibrationChangedEventArgs(CalibrationResult calibrationResult)
        {
            CalibrationResult = calibrationResult;
        }

        public CalibrationResult CalibrationResult { get; private set; }
    }
}
