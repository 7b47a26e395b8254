using System;
using System.IO;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Folders, files, names and message identifiers the suite's programs share. Data lives below
    /// the common application data folder, programs below the program files folder.
    /// </summary>
    public static class PathsAndConstants
    {
        public const string TecSuiteProductName = "Tobii Gaze Interaction";
        public const string DefaultUserProfileName = "Default";

        public const string ServerExecutable = "Tobii.QuavaRia.Server.exe";
        public const string TecOptionsExecutable = "Tobii.QuavaRia.EyeControlOptions.exe";

        public const string ServerEventLog = "Tobii Gaze Interaction Server";
        public const string EyeControlOptionsEventLog = "Tobii Gaze Interaction Options";

        public const string ServerQuitMessageIdentifier = "Tobii.QuavaRia.Server.Quit";
        public const string ServerActivateMessageIdentifier = "Tobii.QuavaRia.Server.Activate";
        public const string ServerEyeTrackerRestartRequestIdentifier = "Tobii.QuavaRia.Server.EyeTrackerRestartRequest";
        public const string ServerEyeTrackerDriverEnableRequestIdentifier = "Tobii.QuavaRia.Server.EyeTrackerDriverEnableRequest";

        /// <summary>
        /// The suite's data folder (common application data\Tobii Peltemex\Gaze Interaction).
        /// </summary>
        private static string ProgramDataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                    "Tobii Peltemex", "Gaze Interaction");
            }
        }

        public static string TecSuiteProgramFilesFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                    "Tobii Peltemex", "Gaze Interaction");
            }
        }

        public static string ServerSettingsFile
        {
            get { return Path.Combine(ProgramDataFolder, "Server", "Settings", "ServerSettings.xml"); }
        }

        public static string UserProfilesFile
        {
            get { return Path.Combine(ProgramDataFolder, "Server", "Settings", "UserProfiles.xml"); }
        }

        public static string ServerCalibrationFolder
        {
            get { return Path.Combine(ProgramDataFolder, "Server", "Calibration"); }
        }

        /// <summary>
        /// The calibration the eye tracker runs with; user profiles keep copies of theirs beside it.
        /// </summary>
        public static string ServerCalibrationFilePath
        {
            get { return Path.Combine(ServerCalibrationFolder, "Current.cal"); }
        }

        public static string ServerLogFolder
        {
            get { return Path.Combine(ProgramDataFolder, "Server", "Logs"); }
        }

        public static string GazeSelectionExecutableLocation
        {
            get { return Path.Combine(TecSuiteProgramFilesFolder, "GazeSelection.exe"); }
        }

        public static string NotifierExecutableLocation
        {
            get { return Path.Combine(TecSuiteProgramFilesFolder, "Tobii.QuavaRia.Notifier.exe"); }
        }
    }
}
