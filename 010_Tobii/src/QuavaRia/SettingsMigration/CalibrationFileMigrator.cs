using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Permissions;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.SettingsMigration
{
    /// <summary>
    /// This class duplicates a calibration file from version 1.x standard directory to version 2.x standard directory.
    /// </summary>
    internal class CalibrationFileMigrator : ICalibrationFileMigrator
    {
        /// <summary>
        /// Finds a calibration file, identified through its filename, in the version 1.x standard directory and makes
        /// a copy in the version 2.x standard directory. If the calibration file doesn't exist in the source directory
        /// no operation will be performed. If it exists in the destination directory, it will be overwritten.
        /// </summary>
        /// <param name="calibrationFileName">The file name to migrate.</param>
        [SecurityPermission(SecurityAction.Demand)]
        public void Migrate(string calibrationFileName)
        {
            // All file errors below are turned into one InvalidOperationException so that the
            // caller can skip the calibration without knowing the cause.
            try
            {
                string sourceCalibrationFilePath = GetVersion1CalibrationFilePath(calibrationFileName);
                string destinationCalibrationFilePath = GetCalibrationFilePath(calibrationFileName);

                // A missing source file is not an error; the call then returns without copying
                // anything.
                if (File.Exists(sourceCalibrationFilePath))
                {
                    // Overwrite is allowed, so a file already in the destination with the same
                    // name is replaced.
                    Directory.CreateDirectory(PathsAndConstants.ServerCalibrationFolder);
                    File.Copy(sourceCalibrationFilePath, destinationCalibrationFilePath, true);
                }
            }
            catch (Exception ex)
            {
                // IOException is the base of the path, directory and file-not-found exceptions
                // listed before it, so this whole test is true for any IOException as well as for
                // access errors.
                if (ex is UnauthorizedAccessException
                    || ex is PathTooLongException
                    || ex is DirectoryNotFoundException
                    || ex is FileNotFoundException
                    || ex is IOException)
                {
                    // The original exception is not passed on; callers see only that the migration
                    // failed.
                    throw new InvalidOperationException();
                }

                // Any other exception, such as an ArgumentException for a bad file name, goes up
                // unchanged.
                throw;
            }
        }

        [SuppressMessage(
            "Microsoft.MSInternal",
            "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies",
            Justification = "Path methods are not pre-jitted.")]
        [ExcludeFromCodeCoverage]
        private static string GetVersion1CalibrationFilePath(string calibrationFilename)
        {
            string serverDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // The file name is joined to the common application data folder, so a rooted file name
            // would make Path.Combine drop the folder.
            return Path.Combine(serverDataFolder, @"Tobii\Tobii Eye Control Suite\Server\Calibration\", calibrationFilename);
        }

        [SuppressMessage(
            "Microsoft.MSInternal",
            "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies",
            Justification = "Path methods are not pre-jitted.")]
        [ExcludeFromCodeCoverage]
        private static string GetCalibrationFilePath(string calibrationFileName)
        {
            // The destination folder comes from PathsAndConstants, so it follows whatever location
            // that class gives for server calibrations.
            return Path.Combine(PathsAndConstants.ServerCalibrationFolder,
                                calibrationFileName);
        }
    }
}
