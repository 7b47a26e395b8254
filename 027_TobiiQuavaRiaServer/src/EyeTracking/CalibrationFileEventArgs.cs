/*
 * Event payload reporting a calibration file operation: the file path, a lock object and any
 * exception raised.
 */
using System;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public sealed class CalibrationFileEventArgs : EventArgs
    {
        public String FilePath { get; private set; }
        public Object CalibrationFileLockObject { get; private set; }
        public Exception Exception { get; private set; }
        /// <summary>
        /// Success is not stored; it is true exactly when the constructor received a null
        /// exception.
        /// </summary>
        public Boolean Success { get { return (this.Exception == null); } }

        public CalibrationFileEventArgs(string filePath, object lockObject, Exception exception)
        {
            FilePath = filePath;
            CalibrationFileLockObject = lockObject;
            Exception = exception;
        }
    }
}
