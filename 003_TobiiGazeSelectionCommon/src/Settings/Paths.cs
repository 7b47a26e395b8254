using System;
using System.IO;

namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// Where Gaze Selection is installed and keeps its word prediction data.
    /// </summary>
    public static class Paths
    {
        private const string ProductFolder = @"ZalreRia\Gaze Selection";

        /// <summary>
        /// The installed word prediction language packs, shared by all users.
        /// </summary>
        public static string WordPredictionLanguagePacksFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductFolder, "LanguagePacks"); }
        }

        /// <summary>
        /// The user's own word prediction data (learnt words).
        /// </summary>
        public static string SwiftKeyUserFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductFolder, "SwiftKey"); }
        }

        /// <summary>
        /// The installation folder under Program Files; false when Gaze Selection is not installed
        /// there (the folder is given all the same).
        /// </summary>
        public static bool TryGetGazeSelectionProgramFilesFolder(out string folder)
        {
            var programFiles = Environment.GetFolderPath(Environment.Is64BitOperatingSystem
                                                             ? Environment.SpecialFolder.ProgramFilesX86
                                                             : Environment.SpecialFolder.ProgramFiles);
            folder = Path.Combine(programFiles, ProductFolder);
            return Directory.Exists(folder);
        }
    }
}
