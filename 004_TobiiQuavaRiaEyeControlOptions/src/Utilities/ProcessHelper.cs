/*
 * Registers a named window message with Windows and returns its identifier, throwing on an empty
 * name or a failed call.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Runtime.InteropServices;
    using Win32;

    public static class ProcessHelper
    {
        public static int RegisterWindowMessage(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier");
            }

            // Windows returns the same identifier to every process that registers the same name,
            // and zero signals failure.
            int messageIdentifier = Native.RegisterWindowMessage(identifier); 
            if (messageIdentifier == 0)
            {
                int lastError = Marshal.GetLastWin32Error();
                throw new ApplicationException(string.Format("RegisterWindowMessage failed with Win32 error code {0}", lastError));
            }

            return messageIdentifier;
        }
    }
}
