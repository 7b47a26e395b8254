using System;
using System.IO;
using System.Linq;
using Moq;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Presentation;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    /// <summary>
    /// Calibration on a fresh install: the suite's data folder below the common application data
    /// folder does not exist before a test (none runs over an installation's settings) and is
    /// removed afterwards. The eye tracker manager itself needs WPF, so the tests take the steps
    /// it takes with the profile's settings and its calibration file.
    /// </summary>
    public sealed class FreshInstallCalibrationTests : IDisposable
    {
        private static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Tobii Peltemex", "Gaze Interaction");

        public FreshInstallCalibrationTests()
        {
            if (Directory.Exists(DataFolder))
                throw new InvalidOperationException("Settings of an installation exist in '" + DataFolder + "'; these tests do not run over them.");
        }

        public void Dispose()
        {
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
            string parent = Path.GetDirectoryName(DataFolder);
            if (Directory.Exists(parent) && Directory.GetFileSystemEntries(parent).Length == 0)
                Directory.Delete(parent);
        }

        [Fact]
        public void ACalibrationWithTheDefaultProfilesSettings_SpreadsItsStimulusPointsOverTheScreen()
        {
            var profiles = new UserProfileManager(new SettingsRepository(PathsAndConstants.UserProfilesFile), new Mock<IErrorReportingService>().Object);
            var area = profiles.GetCurrentUserProfile().GetSettings().CalibrationSettings.CalibrationArea;

            // As EyeTrackerManager places the nine-point pattern's corners and centre in the area.
            var points = new DranemexCalibArea(new Rect(area.X, area.Y, area.Width, area.Height))
                .GetAdjustedPoints(new[] { new Point2D(0.1, 0.1), new Point2D(0.5, 0.5), new Point2D(0.9, 0.9) }).ToList();

            Assert.Equal(new[] { 0.1, 0.5, 0.9 }, points.Select(p => p.X));
            Assert.Equal(new[] { 0.1, 0.5, 0.9 }, points.Select(p => p.Y));
        }

        [Fact]
        public void ACalibrationWithTheDefaultProfilesSettings_BuildsItsPositioningGuide()
        {
            var profiles = new UserProfileManager(new SettingsRepository(PathsAndConstants.UserProfilesFile), new Mock<IErrorReportingService>().Object);
            var calibration = profiles.GetCurrentUserProfile().GetSettings().CalibrationSettings;
            var eyeTracker = new SettingsManager(new SettingsRepository(PathsAndConstants.ServerSettingsFile)).GetEyeTrackerSettings();
            Assert.True(calibration.UseUserPositioningGuide);

            // As EyeTrackerManager builds the guide when the calibration has started.
            var guide = new UserPositioningGuideViewModel(new EyeTrackerInfo(), new Mock<IDranemexClient>().Object,
                eyeTracker.RecommendedTrackBoxWidth, eyeTracker.RecommendedTrackBoxHeight, eyeTracker.RecommendedTrackBoxDepth,
                TimeSpan.FromSeconds(calibration.UserPositioningGuideTimeout));

            Assert.Equal(eyeTracker.RecommendedTrackBoxWidth, guide.PreferredBoxWidth);
        }

        [Fact]
        public void TheFirstCalibrationOnAnEmptyDataFolder_IsSaved()
        {
            // As EyeTrackerManager saves a finished calibration: the tracker writes its data, the
            // file adds the metadata.
            var file = new CalibrationFile(new System.Windows.Rect(0, 0, 1, 1), Common.Settings.CalibrationPattern.Nine, 4, "TT060-301-00000001", "1.2.3");
            File.WriteAllBytes(file.DranemexCalibrationFilePath, Enumerable.Repeat((byte)3, 64).ToArray());

            file.Save(PathsAndConstants.ServerCalibrationFilePath);

            var saved = new CalibrationFile();
            saved.Load(PathsAndConstants.ServerCalibrationFilePath);
            Assert.Equal(Enumerable.Repeat((byte)3, 64), saved.CalibrationData);
        }
    }
}
