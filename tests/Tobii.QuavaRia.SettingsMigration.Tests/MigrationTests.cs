using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.SettingsMigration;
using Tobii.QuavaRia.SettingsMigration.Version1;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;

namespace Tobii.QuavaRia.SettingsMigration.Tests
{
    public class MigrationTests : IDisposable
    {
        private const string Version1Settings =
            "<Settings><EyeTrackerSettings><UseTrackerDetection>false</UseTrackerDetection></EyeTrackerSettings>" +
            "<ServerSettings><CurrentCultureString>sv-SE</CurrentCultureString><CurrentUserProfileName>Anna</CurrentUserProfileName>" +
            "<SwitchKeyActivation><IsEnabled>true</IsEnabled><Key>F5</Key></SwitchKeyActivation><UserProfiles>" +
            "<UserProfile><Name>Anna</Name><ProfileData><ActiveEye>Left</ActiveEye><Containers><Container><CalibSettings>" +
            "<NumberOfCalibPoints>Points_5</NumberOfCalibPoints><StimuliSpeed>Slow</StimuliSpeed></CalibSettings></Container></Containers>" +
            "<Properties><ActivationMethod>Switch</ActivationMethod><DwellTime>00:00:01.5</DwellTime></Properties></ProfileData></UserProfile>" +
            "</UserProfiles></ServerSettings></Settings>";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private sealed class NoCalibrationFiles : ICalibrationFileMigrator
        {
            public void Migrate(string calibrationFileName)
            {
            }
        }

        [Fact]
        public void Version1SettingsAndProfilesAreMigrated()
        {
            var parser = SettingsParser.Parse(new MemoryStream(Encoding.UTF8.GetBytes(Version1Settings)));
            string settingsFile = Path.Combine(_folder, "ServerSettings.xml");
            string profilesFile = Path.Combine(_folder, "UserProfiles.xml");

            using (var settingsManager = new SettingsManager(new SettingsRepository(settingsFile)))
            using (var userProfileManager = new UserProfileManager(new SettingsRepository(profilesFile), new ErrorReportingService()))
            {
                Migration.MigrateSettings(parser, settingsManager, userProfileManager, new NoCalibrationFiles());
            }

            var settings = new SettingsManager(new SettingsRepository(settingsFile));
            Assert.Equal("sv-SE", settings.GetServerSettings().CurrentCultureString);
            Assert.Equal(Keys.F5, settings.GetServerSettings().SwitchKeyActivation.Key);
            Assert.False(settings.GetEyeTrackerSettings().UseTrackerDetection);

            var profiles = new UserProfileManager(new SettingsRepository(profilesFile), new ErrorReportingService());
            Assert.Equal("Anna", profiles.CurrentUserProfileName);
            var anna = profiles.GetCurrentUserProfile().GetSettings();
            Assert.Equal(TrackedEye.Left, anna.TrackedEye);
            Assert.Equal(CalibrationPattern.FivePoint, anna.CalibrationSettings.Pattern);
            Assert.Equal(CalibrationStimulusSpeed.Slow, anna.CalibrationSettings.StimulusSpeed);
            Assert.Equal(ActivationMethod.Switch, anna.InteractionSettings.ActivationMethod);
            Assert.Equal(TimeSpan.FromSeconds(1.5), anna.InteractionSettings.DwellTime);
        }
    }
}
