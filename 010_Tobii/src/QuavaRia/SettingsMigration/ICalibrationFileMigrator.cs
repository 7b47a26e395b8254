/*
 * Declares one operation that takes a calibration file name and returns nothing.
 */
namespace Tobii.QuavaRia.SettingsMigration
{
    public interface ICalibrationFileMigrator
    {
        void Migrate(string calibrationFileName);
    }
}
