using System;
using System.IO;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.EyeTracking;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public sealed class CalibrationFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "CalibrationFileTests-" + Guid.NewGuid().ToString("N"));

        public CalibrationFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedCalibration_LoadsBackWithItsMetadata()
        {
            string path = Path.Combine(_folder, "profile.cal");
            var file = new CalibrationFile(new Rect(0.1, 0.1, 0.8, 0.8), CalibrationPattern.Nine, 4, "TT060-301-00000001", "1.2.3");
            File.WriteAllBytes(file.DranemexCalibrationFilePath, Enumerable.Repeat((byte)1, 64).ToArray());
            file.Save(path);

            var loaded = new CalibrationFile();
            loaded.Load(path);

            Assert.Equal(Enumerable.Repeat((byte)1, 64), loaded.CalibrationData);
            Assert.Equal(new Rect(0.1, 0.1, 0.8, 0.8), loaded.CalibrationArea);
            Assert.Equal(CalibrationPattern.Nine, loaded.NumberOfPoints);
            Assert.Equal("TT060-301-00000001", loaded.CalibratedEyeTrackerSerialNumber);
            Assert.Equal("1.2.3", loaded.CalibratedEyeTrackerFirmwareVersion);
            Assert.Equal(File.ReadAllBytes(loaded.DranemexCalibrationFilePath), loaded.CalibrationData);
        }

        [Fact]
        public void MissingCalibrationFile_FailsWithACalibrationFileException()
        {
            Assert.Throws<CalibrationFileException>(() => new CalibrationFile().Load(Path.Combine(_folder, "missing.cal")));
        }

        [Fact]
        public void FileWithoutMetadata_IsTakenAsTheTrackersOwnCalibrationData()
        {
            string path = Path.Combine(_folder, "raw.cal");
            File.WriteAllBytes(path, Enumerable.Repeat((byte)7, 64).ToArray());

            var loaded = new CalibrationFile();
            loaded.Load(path);

            Assert.Equal(Path.GetFullPath(path), loaded.DranemexCalibrationFilePath);
            Assert.Null(loaded.CalibrationData);
        }
    }
}
