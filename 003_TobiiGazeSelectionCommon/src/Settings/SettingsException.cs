/*
 * Thrown by the settings store when a container breaks its rules.
 */
using System;
using System.Runtime.Serialization;

namespace Tobii.GazeSelection.Common.Settings
{
    [Serializable]
    public class SettingsException : Exception
    {
        public SettingsException()
        {
        }

        public SettingsException(string message)
            : base(message)
        {
        }

        public SettingsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, which the [Serializable] exception needs in order to be
        /// deserialized.
        /// </summary>
        protected SettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
