namespace Tobii.GazeSelection.Tasks.Scroll
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Throws this exception if the a native method check fails.
    /// </summary>
    [Serializable]
    public class NativeWindowException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NativeWindowException"/> class.
        /// </summary>
        public NativeWindowException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NativeWindowException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public NativeWindowException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NativeWindowException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public NativeWindowException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NativeWindowException"/> class.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        protected NativeWindowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
