/*
 * Exception type for input device errors; InputDeviceInfo throws it when FriendlyName is set to a
 * null or empty value.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// Exception indicating an error was encountered in InputDevice.
    /// </summary>
    [Serializable]
    public class InputDeviceException : Exception
    {
        public InputDeviceException()
        {
        }

        public InputDeviceException(string message)
            : base(message)
        {
        }

        public InputDeviceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor, used by the runtime together with the Serializable
        /// attribute.
        /// </summary>
        protected InputDeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
