/*
 * Converts a value of one enumeration type to another by underlying numeric value, not by name,
 * throwing ArgumentException for non-enum type arguments and InvalidEnumArgumentException for
 * values that cannot become a defined TOut member.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Diagnostics;
using System.Linq;

namespace Tobii.GazeSelection.Common
{
    public static class EnumHelper
    {

	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float", Justification = "Trying to convert to float, cannot do this without type in method name."), SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Trying to convert to float, cannot do this without type in method name.")]

	[DebuggerStepThrough]

        public static TOut Convert<TIn, TOut>(TIn input)
        {
            if (!typeof(TIn).IsEnum)
            {
                throw new ArgumentException("TIn is not an enumeration.");
            }

            if (!typeof(TOut).IsEnum)
            {
                throw new ArgumentException("TOut is not an enumeration.");
            }

            TOut output;

            try
            {
                // Maps by number: an input whose value is 2 becomes whichever TOut member has
                // value 2, whatever its name.
                output = (TOut)Enum.ToObject(typeof(TOut), input);
            }
            catch (Exception)
            {
                throw new InvalidEnumArgumentException(string.Format(CultureInfo.InvariantCulture, "Unable to convert from enum {0} with value {1} to enum {2}.", typeof(TIn), input, typeof(TOut)));
            }

            // ToObject accepts numbers with no matching member, so input 5 where TOut defines only
            // 0 to 2 is rejected here; combined flag values are also rejected.
            if (!Enum.IsDefined(typeof(TOut), output))
            {
                throw new InvalidEnumArgumentException(string.Format(CultureInfo.InvariantCulture, "Unable to convert from enum {0} with value {1} to enum {2}.", typeof(TIn), input, typeof(TOut)));
            }

            return output;
        }
    }
}
