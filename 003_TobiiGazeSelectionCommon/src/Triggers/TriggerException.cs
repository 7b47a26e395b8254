/*
 * Exception type for trigger failures, with the standard constructor set, including the
 * serialization constructor that [Serializable] needs.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GazeSelection.Common.Triggers
{
    [Serializable]
    public class TriggerException : Exception
    {
        public TriggerException()
            : base()
        { }

        public TriggerException(String message)
            : base(message) { }

        public TriggerException(String message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Used when an instance is deserialized.
        /// </summary>
        protected TriggerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
