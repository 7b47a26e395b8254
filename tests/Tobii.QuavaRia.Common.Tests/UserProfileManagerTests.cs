using System;
using System.Collections.Generic;
using System.IO;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;

namespace Tobii.QuavaRia.Common.Tests
{
    public class UserProfileManagerTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "UserProfiles.xml");

        public void Dispose()
        {
            string folder = Path.GetDirectoryName(_file);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private UserProfileManager CreateManager()
        {
            return new UserProfileManager(new SettingsRepository(_file), new ErrorReportingService());
        }

        [Fact]
        public void ProfileIsCreatedSwitchedToAndDeletedWithEvents()
        {
            var events = new List<string>();
            using (var manager = CreateManager())
            {
                manager.NewUserProfileCreated += (s, e) => events.Add("created " + e.BasedOnUserProfileName);
                manager.UserProfileChanged += (s, e) => events.Add(e.ChangeType + " " + e.UserProfileName);
                manager.UserProfileSwitched += (s, e) => events.Add("switched " + e.CurrentUserProfileName);

                var anna = manager.AddUserProfile("Anna", PathsAndConstants.DefaultUserProfileName);
                manager.CurrentUserProfileName = "anna";
                manager.UpdateUserProfileSettings("Anna", settings => { settings.TrackedEye = TrackedEye.Right; return settings; });

                Assert.NotEqual(manager.GetUserProfile(PathsAndConstants.DefaultUserProfileName).GetSettings().CalibrationFileName,
                                anna.GetSettings().CalibrationFileName);
            }

            using (var manager = CreateManager())
            {
                Assert.Equal("Anna", manager.CurrentUserProfileName);
                Assert.Equal(TrackedEye.Right, manager.GetCurrentUserProfile().GetSettings().TrackedEye);

                manager.UserProfileChanged += (s, e) => events.Add(e.ChangeType + " " + e.UserProfileName);
                manager.CurrentUserProfileName = PathsAndConstants.DefaultUserProfileName;
                manager.RemoveUserProfile("Anna");
                Assert.Equal(new[] { PathsAndConstants.DefaultUserProfileName }, manager.UserProfileNames);
            }

            Assert.Equal(new[] { "created Default", "Added Anna", "switched Anna", "Updated Anna", "Removed Anna" }, events);
        }

        [Fact]
        public void TheTrackStatusWindowOfAStoredProfileOpensInAnAreaItCanBeSeenIn()
        {
            using (CreateManager())
            {
            }

            using (var manager = CreateManager())
            {
                // The area the server's track status window takes its size and place from.
                var area = manager.GetCurrentUserProfile().GetSettings().TrackStatusSettings.TrackStatusArea;
                Assert.True(area.Width > 0 && area.Height > 0, area.ToString());
            }
        }

        [Fact]
        public void InvalidProfileOperationsAreRefused()
        {
            using (var manager = CreateManager())
            {
                manager.AddUserProfile("Anna", null);

                Assert.Null(manager.AddUserProfile("ANNA", null));
                Assert.Throws<InvalidOperationException>(() => manager.AddUserProfile("", null));
                Assert.Throws<InvalidOperationException>(() => manager.AddUserProfile("Bo", "Nobody"));
                Assert.Throws<ArgumentException>(() => manager.CurrentUserProfileName = "Nobody");
                Assert.Throws<ArgumentException>(() => manager.GetUserProfile("Nobody"));
                Assert.Throws<InvalidOperationException>(() => manager.RemoveUserProfile(PathsAndConstants.DefaultUserProfileName));

                manager.CurrentUserProfileName = "Anna";
                Assert.Throws<InvalidOperationException>(() => manager.RemoveUserProfile("Anna"));
                manager.RemoveUserProfile("Nobody");
                Assert.Equal(2, manager.UserProfileNames.Count);
            }
        }

        [Fact]
        public void ClientSettingsOfTheCurrentProfileRaiseTheirEvents()
        {
            using (var manager = CreateManager())
            {
                var changes = new List<string>();
                manager.ClientInteractionSettingsChanged += (s, e) => changes.Add("interaction " + e.UserProfileName + " " + e.ClientName);
                manager.ClientPropertyStoreChanged += (s, e) => changes.Add("properties " + e.UserProfileName + " " + e.ClientName);
                manager.AddUserProfile("Anna", null);

                manager.UpdateUserProfileClientInteractionSettings(PathsAndConstants.DefaultUserProfileName, "Editor",
                    settings => { settings.DwellTime = TimeSpan.FromMilliseconds(700); return settings; });
                manager.UpdateUserProfileClientPropertyStore(PathsAndConstants.DefaultUserProfileName, "Editor",
                    store => { store["Layout"] = "Compact"; return store; });
                manager.UpdateUserProfileClientPropertyStore("Anna", "Editor", store => store);

                var current = manager.GetCurrentUserProfile();
                Assert.Equal(TimeSpan.FromMilliseconds(700), current.GetClientInteractionSettings("Editor").DwellTime);
                Assert.Equal("Compact", current.GetClientPropertyStore("Editor")["Layout"]);
                Assert.Null(current.GetClientInteractionSettings("Other").DwellTime);
                Assert.Equal(new[] { "interaction Default Editor", "properties Default Editor" }, changes);
            }
        }
    }
}
