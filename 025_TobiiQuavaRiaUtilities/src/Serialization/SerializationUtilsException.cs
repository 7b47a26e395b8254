namespace Tobii.QuavaRia.Utilities.Serialization
{
    using System;

    /// <summary>
    ///     Exception type used to report failures when writing or loading settings.
    /// </summary>
    public class SerializationUtilsException : Exception
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SerializationUtilsException"/> class.
        /// </summary>
        public SerializationUtilsException() : base() 
        { 
        }  
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SerializationUtilsException"/> class with a specified 
        ///     error message.
        /// </summary>
        /// <param name="message">
        ///     The error message.
        /// </param>
        public SerializationUtilsException(string message) : base(message)
        {
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SerializationUtilsException"/> class with a specified
        ///     error message and exception.
        /// </summary>
        /// <param name="message">
        ///     The error message.
        /// </param>
        /// <param name="innerException">
        ///     The inner exception.
        /// </param>
        public SerializationUtilsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
