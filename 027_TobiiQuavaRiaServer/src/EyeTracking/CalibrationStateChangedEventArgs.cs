/*
 * Event payload with a single flag that tells whether calibration is ongoing, fixed at
 * construction and read-only afterwards.
 */
using System;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public sealed class CalibrationStateChangedEventArgs : EventArgs
    {
        public bool CalibrationOngoing { get; private set; }

        public CalibrationStateChangedEventArgs(bool calibrationOngoing)
        {
            CalibrationOngoing = calibrationOngoing;
        }
    }
}
