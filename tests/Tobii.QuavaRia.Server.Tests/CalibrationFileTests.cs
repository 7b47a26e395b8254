using System;
using System.IO;
using System.Linq;
using System.Windows;
using Moq;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.EyeTracking;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public sealed class CalibrationFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "CalibrationFileTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _fileName = Guid.NewGuid().ToString("N") + ".cal";
        private readonly CalibrationBackup _backup = new CalibrationBackup(new Mock<IErrorReportingService>().Object, new Mock<IManageUserProfileCollection>().Object);

        public CalibrationFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            string backupFolder = _backup.GetFolderPath(BackupFolder.Backup);
            if (Directory.Exists(backupFolder))
            {
                foreach (var file in Directory.GetFiles(backupFolder, _fileName + "*"))
                {
                    File.Delete(file);
                }
            }
        }

        private string SaveCalibration(string path, byte fill)
        {
            var file = new CalibrationFile(new Rect(0.1, 0.1, 0.8, 0.8), CalibrationPattern.Nine, 4, "TT060-301-00000001", "1.2.3");
            File.WriteAllBytes(file.DranemexCalibrationFilePath, Enumerable.Repeat(fill, 64).ToArray());
            file.Save(path);
            return path;
        }

        [Fact]
        public void SavedCalibration_LoadsBackWithItsMetadata_AndABackupKeepsTheEarlierOne()
        {
            string path = SaveCalibration(Path.Combine(_folder, _fileName), 1);

            var loaded = new CalibrationFile();
            loaded.Load(path);
            Assert.Equal(Enumerable.Repeat((byte)1, 64), loaded.CalibrationData);
            Assert.Equal(new Rect(0.1, 0.1, 0.8, 0.8), loaded.CalibrationArea);
            Assert.Equal(CalibrationPattern.Nine, loaded.NumberOfPoints);
            Assert.Equal("TT060-301-00000001", loaded.CalibratedEyeTrackerSerialNumber);
            Assert.Equal("1.2.3", loaded.CalibratedEyeTrackerFirmwareVersion);
            Assert.Equal(File.ReadAllBytes(loaded.DranemexCalibrationFilePath), loaded.CalibrationData);

            byte[] first = File.ReadAllBytes(path);
            _backup.BackupFile(path, BackupFolder.Backup);
            Assert.Equal(string.Empty, _backup.GetMostRecentButNotIdenticalBackup(path));

            SaveCalibration(path, 2);
            Assert.Equal(first, File.ReadAllBytes(_backup.GetMostRecentButNotIdenticalBackup(path)));
        }

        [Fact]
        public void MissingCalibrationFile_FailsWithACalibrationFileException()
        {
            Assert.Throws<CalibrationFileException>(() => new CalibrationFile().Load(Path.Combine(_folder, "missing.cal")));
        }

        [Fact]
        public void FileWithoutMetadata_IsTakenAsTheTrackersOwnCalibrationData()
        {
            string path = Path.Combine(_folder, _fileName);
            File.WriteAllBytes(path, Enumerable.Repeat((byte)7, 64).ToArray());

            var loaded = new CalibrationFile();
            loaded.Load(path);

            Assert.Equal(Path.GetFullPath(path), loaded.DranemexCalibrationFilePath);
            Assert.Null(loaded.CalibrationData);
        }
    }
}
