/*
 * Immutable event data wrapping one CalibrationResult, which is set in the constructor and cannot
 * be replaced afterwards.
 */
using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public sealed class CalibrationChangedEventArgs : EventArgs
    {
        public CalibrationResult CalibrationResult { get; private set; }

        public CalibrationChangedEventArgs(CalibrationResult calibrationResult)
        {
            CalibrationResult = calibrationResult;
        }
    }
}
