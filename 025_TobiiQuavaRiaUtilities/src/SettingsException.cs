namespace Tobii.QuavaRia.Utilities
{
    using System;

    /// <summary>
    ///     Exception type used to report failures when writing or loading settings.
    /// </summary>
    public class SettingsException : Exception
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsException"/> class.
        /// </summary>
        public SettingsException() : base()
        { 
        }  
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsException"/> class with a specified 
        ///     error message.
        /// </summary>
        /// <param name="message">
        ///     The error message.
        /// </param>
        public SettingsException(string message) : base(message)
        {
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsException"/> class with a specified
        ///     error message and exception.
        /// </summary>
        /// <param name="message">
        ///     The error message.
        /// </param>
        /// <param name="innerException">
        ///     The inner exception.
        /// </param>
        public SettingsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
