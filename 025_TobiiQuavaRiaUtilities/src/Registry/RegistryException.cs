namespace Tobii.QuavaRia.Utilities.Registry
{
    using System;

    /// <summary>
    ///     Exception type used to report registry errors.
    /// </summary>
    public class RegistryException : Exception
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RegistryException"/> class.
        /// </summary>
        public RegistryException() : base()
        {
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="RegistryException"/> class with specified
        ///     error message.
        /// </summary>
        /// <param name="message">
        ///     The error message.
        /// </param>
        public RegistryException(string message) : base(message)
        {
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="RegistryException"/> class with specified
        ///     error message and exception.
        /// </summary>
        /// <param name="message">
        ///     The error message.
        /// </param>
        /// <param name="innerException">
        ///     The inner exception.
        /// </param>
        public RegistryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
