/*
 * Deletes learned prediction files from the folder passed as the command's arguments, matching
 * file names case-insensitively against a fixed list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class ClearTrainedPrediction: CommandBase
    {

        private readonly IDirectoryWrapper _directoryWrapper;
        /// <summary>
        /// These upper-case names are compared exactly with the upper-cased file name, so
        /// dynamic.lm matches but old.dynamic.lm does not.
        /// </summary>
        private readonly List<string> _filesToDelete = new List<string>
        {
            ".CONFIG",
            "DYNAMIC.LM",
            "LEARNED.JSON"
        };
        public ClearTrainedPrediction(IDirectoryWrapper directoryWrapper)
        {
            _directoryWrapper = directoryWrapper;
        }

        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            Logger.Log(string.Format("Start clearing trained predictions in folder - {0}", arguments));
            var filesToDelete = from filePath in _directoryWrapper.GetFiles(arguments)
                    let filename = filePath.Split('\\').Last().ToUpper(CultureInfo.InvariantCulture)
                    where _filesToDelete.Contains(filename)
                                select filePath;
            // A failing delete throws out of Execute, so later files are left in place and Run
            // logs the error.
            foreach (var fileToDelete in filesToDelete)
            {
                System.IO.File.Delete(fileToDelete);
            }

            Logger.Log(string.Format("Prediction files were deleted"));
        }
    }
}
