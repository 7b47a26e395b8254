/*
 * Immutable event data that pairs the outcome of a calibration operation with a flag, fixed at
 * construction, telling handlers whether to show a dialog on error.
 */
using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public sealed class CalibrationFinishedEventArgs : EventArgs
    {
        public CalibrationOperationOutcome Outcome { get; private set; }
        public bool ShowDialogOnError { get; private set; }

        public CalibrationFinishedEventArgs(CalibrationOperationOutcome outcome, bool showDialogOnError)
        {
            Outcome = outcome;
            ShowDialogOnError = showDialogOnError;
        }
    }
}
