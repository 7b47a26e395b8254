/*
 * An exception type that carries an error descriptor through binary serialization. GetObjectData
 * writes the descriptor as an integer under "Error", and the protected constructor reads it back
 * when the exception is deserialized.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// Exception class
    /// </summary>
    [Serializable]
    public class DranemexException : Exception
    {
        public DranemexException()
        {
        }

        public DranemexException(string message) : base(message)
        {
        }

        public DranemexException(string message, Exception inner) : base(message, inner)
        { 
        }

        protected DranemexException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // GetInt32 throws if the serialized data has no "Error" entry, and Enum.ToObject turns
            // the stored integer back into the descriptor.
            Error = (DranemexErrorDescriptor)Enum.ToObject(typeof(DranemexErrorDescriptor), info.GetInt32("Error"));
        }

        /// <summary>
        /// Error descriptor
        /// </summary>
        public DranemexErrorDescriptor Error { get; set; }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored as an int to match the GetInt32 read in the deserialization constructor.
            info.AddValue("Error", (int)Error);
            base.GetObjectData(info, context);
        }
    }
}
