/*
 * A sealed, serializable exception type that only forwards the message, inner exception or
 * serialization data to Exception and adds no state of its own.
 */
namespace Tobii.GazeSelection.Startup
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public sealed class ForcedCrashException : Exception
    {
        public ForcedCrashException()
        {
        }

        public ForcedCrashException(string message) : base(message)
        {
        }

        public ForcedCrashException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// This constructor is private because the class is sealed; serialization uses it to
        /// rebuild the exception from stored data.
        /// </summary>
        private ForcedCrashException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
