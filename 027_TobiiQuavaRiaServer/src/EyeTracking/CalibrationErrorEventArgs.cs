using System;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public sealed class CalibrationErrorEventArgs : EventArgs
    {
        /// <summary>
        ///  Error message that explains the calibration error in detail.
        /// </summary>
        public string Message
        {
            get; private set;
        }

        /// <summary>
        /// Creates an instance of CalibrationErrorEventArgs.
        /// </summary>
        /// <param name="message">An error message that explains the calibration error in detail.</param>
        public CalibrationErrorEventArgs(string message)
        {       
            Message = message;
        }
    }
}
