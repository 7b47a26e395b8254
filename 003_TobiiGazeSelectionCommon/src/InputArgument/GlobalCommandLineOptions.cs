using System.Collections.Generic;

namespace Tobii.GazeSelection.Common.InputArgument
{
    /// <summary>
    /// Class that collects all global command line options that are applicable for any application.
    /// </summary>
    public static class GlobalCommandLineOptions
    {
        private static readonly string[] LanguageOptionsList =
        {
            "-l",
            "-lang"
        };

        /// <summary>
        /// The returned array can be cast back and changed by callers.
        /// </summary>
        public static ICollection<string> LanguageOptions { get { return LanguageOptionsList; } }
    }
}
