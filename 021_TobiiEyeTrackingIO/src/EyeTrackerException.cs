using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Exception thrown in case of unhandled internal error state
    /// </summary>
    [Serializable]
    public class EyeTrackerException : Exception
    {
        /// <summary>
        /// Create an EyeTrackerException instance
        /// </summary>
        /// <param name="code">Error code</param>
        public EyeTrackerException(int code)
            : this(code, string.Empty)
        {
        }

        /// <summary>
        /// Create an EyeTrackerException instance
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="message">Message formatting throw</param>
        public EyeTrackerException(int code, string message)
            : base(FormatMessage(code, message))
        {
            ErrorCode = code;
        }

        public EyeTrackerException(int code, string message, Exception innerException)
            : base(FormatMessage(code, message), innerException)
        {
            ErrorCode = code;
        }

        /// <summary>
        /// Get the error code associated with the exception
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// Throw an EyeTrackerException from core error handle if it is not null
        /// This will also free the core handle delegated to the outside code
        /// </summary>
        internal static void ThrowOnError(IntPtr coreError)
        {
            // The overload without a flag always destroys the native error after copying it.
            ThrowOnError(coreError, true);
        }

        /// <summary>
        /// Throw an EyeTrackerException from core error handle if it is not null.
        /// </summary>
        /// <param name="destroyOriginal">Destroy the core error after copy</param>
        internal static void ThrowOnError(IntPtr coreError, bool destroyOriginal)
        {
            // A zero handle means success; nothing is thrown or released.
            if (coreError == IntPtr.Zero)
            {
                return;
            }

            var exception = CreateFromCoreError(coreError, destroyOriginal);
            throw exception;
        }

        /// <summary>
        /// Create an EyeTrackerException from core error handle
        /// </summary>
        internal static EyeTrackerException CreateFromCoreError(IntPtr coreError, bool destroyOriginal)
        {
            // Code and text are both read before the optional destroy, since the handle must not
            // be used once it is released.
            var errorCode = CoreExternals.tobii_sdk_error_get_code(coreError);
            var errorText = GetMessageFromError(coreError);

            // Pass false when the caller still owns the native error and will release it itself.
            if (destroyOriginal)
                CoreExternals.tobii_sdk_error_destroy(coreError);

            return new EyeTrackerException((int) errorCode, errorText);
        }

        /// <summary>
        /// Get error description from core error handle
        /// </summary>
        internal static string GetMessageFromError(IntPtr coreError)
        {
            // A zero handle yields an empty string, so no native call is made.
            if (coreError == IntPtr.Zero)
                return string.Empty;

            string errorText;
            var coreErrorText = CoreExternals.tobii_sdk_error_get_message(coreError);
            if (coreErrorText == IntPtr.Zero)
            {
                // Fallback text used when the native error has no message.
                errorText = "CoreException";
            }
            else
            {
                errorText = Marshal.PtrToStringAnsi(coreErrorText);
                // The native text is copied into a managed string first, so the native buffer can
                // be released right after.
                CoreExternals.tobii_sdk_free_string(coreErrorText);
            }
            return errorText;
        }

        private static string FormatMessage(int errorCode, string message)
        {
            // The code is shown in hexadecimal without a prefix, so 255 appears as "FF"; a null
            // message becomes empty.
            return string.Format("Eyetracker exception {0:X} {1}", errorCode, message ?? string.Empty);
        }
    }
}
