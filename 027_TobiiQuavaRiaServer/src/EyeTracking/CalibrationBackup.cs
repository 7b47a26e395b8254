/*
 * Copies calibration files into timestamped backups under the server calibration folder, and finds
 * the latest differing backup of a file by comparing MD5 hashes. BackupFile reports any failure
 * through the error reporting service instead of throwing. GetMostRecentButNotIdenticalBackup lets
 * I/O errors from reading the files propagate. Both methods resolve their folder through
 * GetFolderPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Server.Settings;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class CalibrationBackup : ICalibrationBackup
    {
        private readonly IErrorReportingService _errorReportingService;
        private readonly IManageUserProfileCollection _userProfileManager;

        public CalibrationBackup(IErrorReportingService errorReportingService, IManageUserProfileCollection userProfileManager)
        {
            _errorReportingService = errorReportingService;
            _userProfileManager = userProfileManager;
        }

        public void BackupFile(string filePath, BackupFolder backupFolder)
        {
            try
            {
                var fileName = Path.GetFileName(filePath);
                // The shared server calibration file is backed up under the current user profile's
                // calibration file name rather than its own file name.
                if (filePath == PathsAndConstants.ServerCalibrationFilePath)
                {
                    var currentProfile = _userProfileManager.GetCurrentUserProfile().GetSettings();
                    fileName = currentProfile.CalibrationFileName;
                }
                // The UTC suffix has one-second resolution. A second backup of the same name
                // within the same second makes File.Copy fail because the destination exists, and
                // that failure is only logged.
                var backupFileName = fileName + "-" + DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss");
                var backupFolderPath = GetFolderPath(backupFolder);
                if (!Directory.Exists(backupFolderPath))
                {
                    Directory.CreateDirectory(backupFolderPath);
                }
                var destinationFilePath = Path.Combine(backupFolderPath, backupFileName);
                File.Copy(filePath, destinationFilePath);
            }
            catch (Exception e)
            {
                _errorReportingService.LogError("Failed to backup calibration file '" + filePath + "' to folder '" + backupFolder + "'", e);
            }
        }

        public string GetMostRecentButNotIdenticalBackup(string filePath)
        {
            var backupFolderPath = GetFolderPath(BackupFolder.Backup);
            if (!Directory.Exists(backupFolderPath))
            {
                return String.Empty;
            }
            var fileName = Path.GetFileName(filePath);
            // The pattern matches every file whose name starts with the given file name, which
            // includes the timestamped copies made by BackupFile.
            IEnumerable<string> sameNameBackups = Directory.EnumerateFiles(backupFolderPath, fileName + "*");
            var lastChangedBackupFile = string.Empty;

            using (var md5 = MD5.Create())
            {
                var currentHash = md5.ComputeHash(File.ReadAllBytes(filePath));

                // Walks the matches in reverse enumeration order and stops at the first one whose
                // hash differs from the current file. If there are no matches, or every match is
                // identical, the empty string is returned.
                foreach (var backupFile in sameNameBackups.Reverse())
                {
                    var backupHash = md5.ComputeHash(File.ReadAllBytes(backupFile));

                    if (!currentHash.SequenceEqual(backupHash))
                    {
                        lastChangedBackupFile = backupFile;
                        break;
                    }
                }
            }

            return lastChangedBackupFile;
        }

        public string GetFolderPath(BackupFolder backupFolder)
        {
            var folderName = String.Empty;
            switch (backupFolder)
            {
                case BackupFolder.Backup:
                    folderName = "Backup";
                    break;
                case BackupFolder.Corrupted:
                    folderName = "Corrupted";
                    break;
            }
            // A value other than Backup or Corrupted leaves the folder name empty, so the
            // calibration folder itself is returned.
            return Path.Combine(PathsAndConstants.ServerCalibrationFolder, folderName);
        }
    }
}
