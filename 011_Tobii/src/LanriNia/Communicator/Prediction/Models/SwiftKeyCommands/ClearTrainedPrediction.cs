/*
 * Deletes the learned prediction files from the folder passed as the command argument, and logs
 * before and after. Each path from the directory wrapper is cut to its last backslash-separated
 * segment and upper-cased with the invariant culture. That name is then compared with a fixed
 * list, so matching uses the whole file name and ignores case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using LanriNia.Communicator.Utilities.Files;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal class ClearTrainedPrediction : CommandBase
    {
        private readonly IDirectoryWrapper _directoryWrapper;
        /// <summary>
        /// These are whole upper-cased file names, not extensions, so a file called "x.config" does
        /// not match ".CONFIG".
        /// </summary>
        private List<string> _filesToDelete = new List<string>() { ".CONFIG", "DYNAMIC.LM", "LEARNED.JSON" };

        public ClearTrainedPrediction(IDirectoryWrapper directoryWrapper)
        {
            _directoryWrapper = directoryWrapper;
        }

        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Start clearing trained predictions in folder - {0}", arguments));
            
            var file = _directoryWrapper.GetFiles(arguments)
                .Select((filePath) => new { filePath, filename = filePath.Split('\\').Last().ToUpper(CultureInfo.InvariantCulture) })
                .Where((a) => _filesToDelete.Contains(a.filename))
                .Select((a) => a.filePath);

            // The query is deferred, so listing, filtering and deleting all happen as this loop
            // enumerates it.
            foreach (var filePath in file)
            {
                File.Delete(filePath);                
            }
            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Prediction files were deleted"));
        }
    }
}
