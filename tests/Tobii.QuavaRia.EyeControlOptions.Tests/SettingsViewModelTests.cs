using System;
using System.Linq;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;
using Tobii.QuavaRia.Tests;
using Xunit;
using TrackedEye = Tobii.QuavaRia.Client.TrackedEye;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tobii.QuavaRia.EyeControlOptions.Tests
{
    public class SettingsViewModelTests
    {
        private const string ClientName = "Gaze Interaction Settings";

        [Fact]
        public void AProfileIsCreatedChangedSwitchedToAndDeletedThroughTheProfileCollection()
        {
            using (var server = new TestServer(ClientName))
            {
                var profiles = new ProfileCollection(Settings.AllUsers);
                Settings.AllUsers.AddProfile("Anna", "Default");
                profiles.RefreshCollection();
                Assert.Equal(new[] { "Default", "Anna" }, profiles.Select(p => p.Name));

                var anna = profiles.GetUserProfile("Anna");
                anna.Profile.TrackedEye = TrackedEye.Left;
                anna.IsModified = true;
                profiles.PersistChanges();
                Assert.Equal(Common.TrackedEye.Left, server.Service.Profiles["Anna"].TrackedEye);
                Assert.False(profiles.HasNonPersistedChanges);

                string switchedTo = null;
                EventHandler<UserProfileSwitchedEventArgs> onSwitched = (s, e) => switchedTo = e.CurrentUserProfileName;
                Settings.CurrentUser.UserProfileSwitched += onSwitched;
                Settings.CurrentUser.SwitchTo("Anna");
                Settings.CurrentUser.UserProfileSwitched -= onSwitched;
                Assert.Equal("Anna", switchedTo);
                Assert.Equal(TrackedEye.Left, Settings.CurrentUser.GetProfile().TrackedEye);

                Settings.CurrentUser.SwitchTo("Default");
                Settings.AllUsers.RemoveProfile("Anna");
                profiles.RefreshCollection();
                Assert.Equal(new[] { "Default" }, profiles.Select(p => p.Name));
            }
        }

        [Fact]
        public void AProfilesChangedActivationMethodAndDwellTimeComeBackAfterApply()
        {
            using (var server = new TestServer(ClientName))
            {
                // The interaction page's Apply writes into the profile, the main Apply persists
                // the profiles, and the page's Load reads them back over the defaults.
                var profiles = new ProfileCollection(Settings.AllUsers);
                var profile = profiles.GetUserProfile("Default");
                var edited = profile.Profile.InteractionSettings ?? (profile.Profile.InteractionSettings = new InteractionSettings());
                edited.ActivationMethod = ActivationMethod.Switch;
                edited.DwellTime = TimeSpan.FromMilliseconds(1800);
                profile.IsModified = true;
                profiles.PersistChanges();
                Assert.Equal(Common.Settings.ActivationMethod.Switch, server.Service.Profiles["Default"].InteractionSettings.ActivationMethod);

                var loaded = InteractionSettings.Default;
                loaded.OverrideBy(new ProfileCollection(Settings.AllUsers).GetUserProfile("Default").Profile.InteractionSettings);
                Assert.Equal(ActivationMethod.Switch, loaded.ActivationMethod);
                Assert.Equal(TimeSpan.FromMilliseconds(1800), loaded.DwellTime);
            }
        }

        [Fact]
        public void AnApplicationsChangedInteractionSettingReachesTheServerAndKeepsWhatTheClientDoesNotKnow()
        {
            using (var server = new TestServer(ClientName))
            {
                server.Service.PublicClients.Add("Reader");
                server.Service.ClientInteractionSettings["Default/Reader"] = new Common.Settings.InteractionSettings { HideFeedbackIndicator = true };
                var applications = new ApplicationCollection(Settings.AllClients, Settings.AllUsers);
                var reader = applications.Single();

                reader.GetSettingsForUser("Default").DwellTime = TimeSpan.FromMilliseconds(1500);
                reader.MarkSettingsDirtyForUser("Default");
                applications.PersistChanges();

                var stored = server.Service.ClientInteractionSettings["Default/Reader"];
                Assert.Equal(TimeSpan.FromMilliseconds(1500), stored.DwellTime);
                Assert.True(stored.HideFeedbackIndicator);
                Assert.False(applications.HasNonPersistedChanges);
            }
        }

        [Fact]
        public void WithoutAServerTheClientDoesNotStartAndALostServerKeepsChangesPending()
        {
            Assert.Throws<QuavaRiaException>(() => TecClient.Init(ClientName));
            Assert.False(TecClient.IsInitialized);
            Assert.Throws<InvalidOperationException>(() => new ProfileCollection(Settings.AllUsers));

            using (var server = new TestServer(ClientName))
            {
                server.Service.PublicClients.Add("Reader");
                var applications = new ApplicationCollection(Settings.AllClients, Settings.AllUsers);
                var reader = applications.Single();
                reader.GetSettingsForUser("Default").DwellTime = TimeSpan.FromMilliseconds(700);
                reader.MarkSettingsDirtyForUser("Default");

                bool faulted = false;
                EventHandler<CommunicationFaultedEventArgs> onFaulted = (s, e) => faulted = true;
                TecClient.CommunicationFaulted += onFaulted;
                server.Service.IsStopped = true;
                Assert.Throws<QuavaRiaException>(() => applications.PersistChanges());
                TecClient.CommunicationFaulted -= onFaulted;

                Assert.True(faulted);
                Assert.False(TecClient.IsServerRunning);
                Assert.True(applications.HasNonPersistedChanges);
                Assert.Throws<QuavaRiaException>(() => Settings.AllUsers.AddProfile("Anna", null));
            }
        }

        [Fact]
        public void TheStatisticsPageLoadsTheServersChoiceWithoutUnappliedChanges()
        {
            using (var server = new TestServer(ClientName))
            {
                server.Service.ServerSettings.GatherStatisticsEnabled = true;
                var page = new HelpUsImproveViewModel(new ZalreRia.SharedComponents.Localization.LocalizedResourceManager());
                page.Load();

                Assert.True(page.GatherStatisticsEnabled);
                Assert.False(page.HasUnappliedChanges);
            }
        }

        [Fact]
        public void AProfileNameTheServerRefusesFailsAsAQuavaRiaException()
        {
            using (new TestServer(ClientName))
            {
                var error = Assert.Throws<QuavaRiaException>(() => Settings.AllUsers.AddProfile("Default", null));
                Assert.IsAssignableFrom<System.ServiceModel.FaultException>(error.InnerException);
            }
        }
    }
}
