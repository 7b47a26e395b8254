/*
 * Exception for taskbar loading failures, with the usual message and inner-exception constructors.
 * The protected constructor restores state during serialization-based deserialization, which
 * [Serializable] relies on.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GazeSelection.Taskbar.Model
{
    [Serializable]
    public class TaskbarLoadingException : Exception
    {
        public TaskbarLoadingException()
        {
        }

        public TaskbarLoadingException(string message) : base(message)
        {
        }

        public TaskbarLoadingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected TaskbarLoadingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
