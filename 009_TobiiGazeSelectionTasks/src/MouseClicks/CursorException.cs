/*
 * Plain exception type that adds no members of its own; it offers the usual message and
 * inner-exception constructors, and the protected SerializationInfo constructor lets the
 * [Serializable] type be rebuilt when it is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    [Serializable]
    public class CursorException : Exception {
        public CursorException() {
        }

        public CursorException(string message)
            : base(message) {
        }

        public CursorException(string message, Exception innerException)
            : base(message, innerException) {
        }

        protected CursorException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
