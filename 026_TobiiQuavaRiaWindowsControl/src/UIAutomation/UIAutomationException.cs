using System;

namespace Tobii.QuavaRia.WindowsControl.UIAutomation
{
    /// <summary>
    /// The exception that is thrown when automation an UI element is not successfull.
    /// </summary>
    public class UIAutomationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the UIAutomationException class.
        /// </summary>
        public UIAutomationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the UIAutomationException class with a supplied message.
        /// </summary>
        /// <param name="message">The message to include in the exception.</param>
        public UIAutomationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the UIAutomationException class with a supplied message and the exception that is 
        /// the cause of this exception.
        /// </summary>
        /// <param name="message">The message to include in the exception.</param>
        /// <param name="innerException">The inner exception of this exception.</param>
        public UIAutomationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
