using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A calibration ended.
    /// </summary>
    public class CalibrationFinishedEventArgs : EventArgs
    {
        public CalibrationFinishedEventArgs(CalibrationOperationOutcome outcome)
        {
            Outcome = outcome;
        }

        public CalibrationOperationOutcome Outcome { get; private set; }
    }
}
