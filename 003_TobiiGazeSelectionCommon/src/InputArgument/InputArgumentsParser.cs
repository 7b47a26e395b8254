using System;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.GazeSelection.Common.InputArgument
{
    /// <summary>
    /// Abstract class that holds low level logic to access arguments in parse them.
    /// </summary>
    public abstract class InputArgumentsParser
    {
        /// <summary>
        /// Method acts as an 'or' operator in the meaning that if at least one 
        /// option is present in input arguments method returns true.
        /// </summary>
        /// <param name="args">Input arguments.</param>
        /// <param name="options">Set of options.</param>
        /// <returns>True whenever at least one option is present in input arguments. Otherwise false.</returns>
        protected static bool ArgumentsContain(IEnumerable<string> args, ICollection<string> options)
        {
            // Options are matched case-insensitively, so "-L" is treated as "-l".
            return options.Any(o => args.Contains(o, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Somewhat convention is that argument value represents value that is placed next to its key in input arguments.
        /// This simple method returns value of the found key, but as it returns first value for given key, if keys look
        /// like this: -k value1, -k value2, result will be value1.
        /// </summary>
        /// <param name="args">Input arguments.</param>
        /// <param name="options">Set of options.</param>
        /// <returns>Value of the found key in input arguments.</returns>
        protected static string GetArgumentValue(IEnumerable<string> args, ICollection<string> options)
        {
            // Returns an empty string when the option is missing or is the last argument.
            bool hasArgumentValueFound = false;
            string argumentValue = string.Empty;

            foreach (var arg in args)
            {
                if (hasArgumentValueFound)
                {
                    argumentValue = arg;
                    break;
                }

                // The flag is set from each argument, so only the argument right after a matching
                // option is taken as its value.
                hasArgumentValueFound = options.Any(a => a.Equals(arg, StringComparison.OrdinalIgnoreCase));
            }

            return argumentValue;
        }
    }
}
