/*
 * Shared guard that throws ArgumentNullException naming the argument when the argument is null.
 */
using System;

namespace Tobii.EyeTracking.IO
{
    internal static class ThrowIf
    {
        internal static void ArgumentIsNull(object argument, string argumentName)
        {
            if (argument == null) {
                throw new ArgumentNullException(argumentName);
            }
        }
    }

}
