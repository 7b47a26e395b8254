/*
 * Console entry point that moves legacy server settings into the version 3 folder under the common
 * application data folder. Main calls ParseAndMigrateServerSettings once, which checks which
 * settings files exist and picks a route: version 1 XML is parsed and rewritten through the
 * settings and profile managers, while a version 2 folder is copied over file by file. Every route
 * ends in one MigrationResultCode, which Main prints as a message and returns as the process exit
 * code. An existing version 3 settings file stops the migration before anything is written.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Logging;
using Tobii.QuavaRia.SettingsMigration.Version1;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Utilities.Settings;

namespace Tobii.QuavaRia.SettingsMigration
{
    /// <summary>
    /// This program executable is used for an existing Eye Tracking Software user to migrate from version 1 standard
    /// folder to version 2 standard folder.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Each outcome has its own bit, so the exit code is one of 1, 2, 4, 8 or 16; the code
        /// paths here return exactly one value and never combine flags.
        /// </summary>
        [Flags]
        private enum MigrationResultCode
        {
            ServerSuccess = 0x01,
            ServerNoLegacyVersionSettingsFound = 0x02,
            ServerCannotOverwriteVersion3Settings = 0x04,
            ServerParsingFailed = 0x08,
            ServerFailedToWriteVersion3Settings = 0x10
        }

        /// <summary>
        /// Location of the version 1 server settings file under the common application data folder,
        /// which is shared by all users of the machine.
        /// </summary>
        private static string Version1ServerSettingsFilePath
        {
            [SuppressMessage(
                "Microsoft.MSInternal",
                "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies",
                Justification = "Path methods are not pre-jitted.")]
            [ExcludeFromCodeCoverage]
            get
            {
                string programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                return Path.Combine(programDataFolder, @"Tobii\Tobii Eye Control Suite\Server\Settings\Settings.xml");
            }
        }

        private static string Version2ServerSettingsFilePath
        {
            [SuppressMessage(
                "Microsoft.MSInternal",
                "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies",
                Justification = "Path methods are not pre-jitted.")]
            [ExcludeFromCodeCoverage]
            get
            {
                string programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                // Version2ServerProgramDataFolder is already an absolute path, so Path.Combine
                // discards programDataFolder and the result is that folder joined with
                // Server\Settings\ServerSettings.xml; the version 3 getter below works the same
                // way.
                return Path.Combine(programDataFolder, Version2ServerProgramDataFolder, @"Server\Settings\ServerSettings.xml");
            }
        }

        private static string Version3ServerSettingsFilePath
        {
            [SuppressMessage(
                "Microsoft.MSInternal",
                "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies",
                Justification = "Path methods are not pre-jitted.")]
            [ExcludeFromCodeCoverage]
            get
            {
                string programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                return Path.Combine(programDataFolder, Version3ServerProgramDataFolder, @"Server\Settings\ServerSettings.xml");
            }
        }

        private static string Version2ServerProgramDataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                    @"Tobii\Tobii Eye Control Suite 2\");
            }
        }

        private static string Version3ServerProgramDataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                    @"Tobii Peltemex\Gaze Interaction");
            }
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Exception details are not important for the client. They are only interested in migration state.")]
        private static MigrationResultCode ParseAndMigrateServerSettings()
        {
            // The checks run in this order: no legacy file at all wins, then an existing version 3
            // file blocks migration, then the version 1 route is taken only when no version 2 file
            // exists. When both legacy files are present the version 2 folder is copied and the
            // version 1 file is ignored.
            if (!File.Exists(Version1ServerSettingsFilePath) && !File.Exists(Version2ServerSettingsFilePath))
            {
                return MigrationResultCode.ServerNoLegacyVersionSettingsFound;
            }

            if (File.Exists(Version3ServerSettingsFilePath))
            {
                return MigrationResultCode.ServerCannotOverwriteVersion3Settings;
            }

            if (File.Exists(Version1ServerSettingsFilePath) && !File.Exists(Version2ServerSettingsFilePath))
            {
                return MigrateVersion1ToVersion3();
            }

            if (File.Exists(Version2ServerSettingsFilePath))
            {
                return MigrateVersion2ToVersion3();
            }

            return MigrationResultCode.ServerParsingFailed;
        }

        private static MigrationResultCode MigrateVersion1ToVersion3()
        {
            Console.WriteLine("Migrate version 1 to version 3");

            SettingsParser parser;
            try
            {
                // Any failure to open or parse the version 1 file, whatever its exception type, is
                // reported as ServerParsingFailed before anything is written.
                using (var fileStream = new FileStream(Version1ServerSettingsFilePath, FileMode.Open, FileAccess.Read))
                {
                    parser = SettingsParser.Parse(fileStream);
                }
            }
            catch (Exception)
            {
                return MigrationResultCode.ServerParsingFailed;
            }

            // Errors while writing through the managers are reported separately as
            // ServerFailedToWriteVersion3Settings; settings stored before the failure are not
            // rolled back here.
            try
            {
                MigrateVersion1Settings(parser);

                return MigrationResultCode.ServerSuccess;
            }
            catch (Exception)
            {
                return MigrationResultCode.ServerFailedToWriteVersion3Settings;
            }
        }

        private static MigrationResultCode MigrateVersion2ToVersion3()
        {
            Console.WriteLine("Migrate version 2 to version 3");

            try
            {
                // The first call copies only the loose files in the version 2 root, then
                // Calibration and Settings are copied with all their subfolders; other subfolders
                // are not copied. A missing source folder or any copy error returns
                // ServerParsingFailed, and files copied before the error stay in place.
                DirectoryCopy(Version2ServerProgramDataFolder, Version3ServerProgramDataFolder, false);
                DirectoryCopy(Path.Combine(Version2ServerProgramDataFolder, "Server\\Calibration"),
                              Path.Combine(Version3ServerProgramDataFolder, "Server\\Calibration"),
                              true);
                DirectoryCopy(Path.Combine(Version2ServerProgramDataFolder, "Server\\Settings"),
                              Path.Combine(Version3ServerProgramDataFolder, "Server\\Settings"),
                              true);
            }
            catch (Exception)
            {
                return MigrationResultCode.ServerParsingFailed;
            }

            return MigrationResultCode.ServerSuccess;
        }

        /// <summary>
        /// Creates the destination when needed and copies every file, overwriting existing ones;
        /// with copySubDirs set it recurses into each subfolder with the same flag, so the whole
        /// tree is copied.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the source directory does not exist, throw an exception.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory does not exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string tempPath = Path.Combine(destDirName, file.Name);
                file.CopyTo(tempPath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string tempPath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
                }
            }
        }

        private static void MigrateVersion1Settings(SettingsParser parser)
        {
            // Server settings go to the version 3 settings file, while profiles go to the path in
            // PathsAndConstants.UserProfilesFile; both managers are disposed when the migration
            // returns or throws.
            var repository = new SettingsRepository(Version3ServerSettingsFilePath);

            using (var settingsManager = new SettingsManager(repository))
            using (var userProfileManager = new UserProfileManager(
                new SettingsRepository(PathsAndConstants.UserProfilesFile),
                new ErrorReportingService()))
            {
                ICalibrationFileMigrator calibrationFileMigrator = new CalibrationFileMigrator();

                Migration.MigrateSettings(
                    parser,
                    settingsManager,
                    userProfileManager,
                    calibrationFileMigrator);
            }
        }

        private static int Main(string[] args)
        {
            MigrationResultCode serverMigrationResult = ParseAndMigrateServerSettings();

            switch (serverMigrationResult)
            {
                case MigrationResultCode.ServerSuccess:

                    Console.WriteLine("Settings migration was successful.");
                    break;
                case MigrationResultCode.ServerNoLegacyVersionSettingsFound:

                    Console.WriteLine("Settings migration canceled: no legacy settings file could be found.");
                    Console.WriteLine("(Version 1 Path: {0})", Version1ServerSettingsFilePath);
                    Console.WriteLine("(Version 2 Path: {0})", Version2ServerSettingsFilePath);
                    break;
                case MigrationResultCode.ServerCannotOverwriteVersion3Settings:

                    Console.WriteLine(
                        "Settings migration canceled: will not overwrite an existing version 3 settings file.");
                    break;
                case MigrationResultCode.ServerParsingFailed:

                    Console.WriteLine(
                        "Settings migration failed: the legacy version settings file could not be parsed.");
                    break;
                case MigrationResultCode.ServerFailedToWriteVersion3Settings:

                    Console.WriteLine("Settings migration failed: could not create version 2.x settings files.");
                    break;
            }

            // The enum value itself becomes the exit code, for example 4 when a version 3 file
            // already exists, so a caller can tell the outcome from the exit code alone.
            return (int)serverMigrationResult;
        }
    }
}
