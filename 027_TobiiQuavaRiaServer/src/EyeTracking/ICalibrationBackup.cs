/*
 * Contract for copying calibration files into a BackupFolder, finding the newest backup that
 * differs, and resolving folder paths.
 */
namespace Tobii.QuavaRia.Server.EyeTracking
{
    public interface ICalibrationBackup
    {
        void BackupFile(string filePath, BackupFolder subFolder);

        string GetMostRecentButNotIdenticalBackup(string filePath);

        /// <summary>
        /// The default backupfolder
        /// </summary>
        string GetFolderPath(BackupFolder backupFolder);
    }
}
