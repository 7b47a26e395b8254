namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Messages between processes.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Gets the system-wide message identifier of a message name.
        /// </summary>
        public static int RegisterWindowMessage(string message)
        {
            int id = NativeMethods.RegisterWindowMessage(message);
            if (id == 0)
            {
                throw new PlatformServicesException("Failed to register the window message " + message + ".");
            }

            return id;
        }
    }
}
