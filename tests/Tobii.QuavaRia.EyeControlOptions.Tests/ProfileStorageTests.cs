using System;
using System.IO;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Tests;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;

namespace Tobii.QuavaRia.EyeControlOptions.Tests
{
    /// <summary>
    /// Settings a client sets reach the server's profile store, which the server saves and reads
    /// at its next start, as its eye control service hands them to and from its profile manager.
    /// </summary>
    public sealed class ProfileStorageTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "UserProfiles.xml");

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(_file), true);
        }

        private UserProfileManager OpenProfiles()
        {
            return new UserProfileManager(new SettingsRepository(_file), new ErrorReportingService());
        }

        [Fact]
        public void FeedbackColourActivationBoxAndMenuDelaySetThroughTheClientComeBackAfterTheProfilesAreSavedAndRead()
        {
            using (var server = new TestServer("Reader"))
            {
                var feedback = new Client.FeedbackSettings { ShowActivationBox = false, FeedbackColorArgb = 0xFF20A040 };
                Settings.CurrentUser.UpdateClientInteractionSettings("Reader", new InteractionSettings { FeedbackSettings = feedback });
                var profile = Settings.CurrentUser.GetProfile();
                profile.SystemMenuSettings.SystemControlWindowPopupDelayMs = 750;
                Settings.CurrentUser.UpdateProfile(profile);

                using (var profiles = OpenProfiles())
                {
                    profiles.UpdateUserProfileSettings("Default", settings => server.Service.Profiles["Default"]);
                    profiles.UpdateUserProfileClientInteractionSettings("Default", "Reader", settings => server.Service.ClientInteractionSettings["Default/Reader"]);
                }
                using (var profiles = OpenProfiles())
                {
                    server.Service.Profiles["Default"] = profiles.GetUserProfile("Default").GetSettings();
                    server.Service.ClientInteractionSettings["Default/Reader"] = profiles.GetUserProfile("Default").GetClientInteractionSettings("Reader");
                }

                var read = Settings.CurrentUser.GetClientInteractionSettings("Reader").FeedbackSettings;
                Assert.Equal(0xFF20A040, read.FeedbackColorArgb);
                Assert.False(read.ShowActivationBox);
                Assert.Equal(750, Settings.CurrentUser.GetProfile().SystemMenuSettings.SystemControlWindowPopupDelayMs);
            }
        }
    }
}
