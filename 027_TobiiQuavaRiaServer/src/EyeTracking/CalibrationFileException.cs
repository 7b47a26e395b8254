using System;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Exception thrown when an invalid calibration file is encountered.
    /// </summary>
    public sealed class CalibrationFileException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CalibrationFileException() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CalibrationFileException(String message) : base(message) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">Inner exception.</param>
        public CalibrationFileException(String message, Exception innerException) : base(message, innerException) { }
    }
}
