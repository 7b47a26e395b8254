using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// Error information not carried over under normal return codes.
    /// </summary>
    public sealed class DranemexErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="descriptor"> The descriptor of the error </param>
        public DranemexErrorEventArgs(DranemexErrorDescriptor descriptor) : this(descriptor, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="exception"> The exception instance of the error</param>
        public DranemexErrorEventArgs(Exception exception) : this(DranemexErrorDescriptor.InternalError, exception)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="descriptor"> The descriptor of the error </param>
        /// <param name="exception">The exception instance of the error</param>
        public DranemexErrorEventArgs(DranemexErrorDescriptor descriptor, Exception exception)
        {
            ErrorDescriptor = descriptor;
            Exception = exception;
        }
        
        /// <summary>
        ///  The descriptor of the error
        /// </summary>
        public DranemexErrorDescriptor ErrorDescriptor { get; private set; }


        /// <summary>
        /// The exception instance of the error
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
