using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A call to the server failed; InnerException holds the communication error.
    /// </summary>
    public class QuavaRiaException : Exception
    {
        public QuavaRiaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
