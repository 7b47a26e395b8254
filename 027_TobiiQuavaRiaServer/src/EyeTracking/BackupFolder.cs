/*
 * Names the two subfolders, Backup and Corrupted, that calibration backup calls choose between.
 */
namespace Tobii.QuavaRia.Server.EyeTracking
{
    public enum BackupFolder
    {
        Backup, 
        Corrupted
    }
}
