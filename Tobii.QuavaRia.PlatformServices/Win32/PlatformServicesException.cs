using System;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Thrown when a platform service fails.
    /// </summary>
    [Serializable]
    public class PlatformServicesException : Exception
    {
        public PlatformServicesException(string message)
            : base(message)
        {
        }

        public PlatformServicesException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
