using System;
using System.IO;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Utilities;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;

namespace Tobii.QuavaRia.Utilities.Tests
{
    public class SettingsRepositoryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private string FileName { get { return Path.Combine(_folder, "Settings", "ServerSettings.xml"); } }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private void Save(string culture)
        {
            var repository = new SettingsRepository(FileName);
            var settings = new ServerSettings { CurrentCultureString = culture };
            settings.QuenchedMessageTypes.Add("TrackerConnectFailed");
            repository.AddObject(settings);
            repository.Commit();
        }

        [Fact]
        public void CommittedSettingsAreReadBackAndBackedUp()
        {
            Save("sv-SE");

            var repository = new SettingsRepository(FileName);
            repository.Initialize();

            var settings = repository.GetObject<ServerSettings>();
            Assert.Equal("sv-SE", settings.CurrentCultureString);
            Assert.Equal(new[] { "TrackerConnectFailed" }, settings.QuenchedMessageTypes);
            Assert.False(repository.HasObject<EyeTrackerSettings>());
            Assert.True(File.Exists(repository.BackupFileName));
        }

        [Fact]
        public void BrokenFileIsRestoredFromBackup()
        {
            Save("de-DE");
            new SettingsRepository(FileName).Initialize();
            File.WriteAllText(FileName, "<Settings><Obj");

            var repository = new SettingsRepository(FileName);
            repository.Initialize();

            Assert.Equal("de-DE", repository.GetObject<ServerSettings>().CurrentCultureString);
            new SettingsRepository(FileName).Initialize();
        }

        [Fact]
        public void MissingFileAndBackupFailInitialize()
        {
            var repository = new SettingsRepository(FileName);

            Assert.Throws<SettingsException>(() => repository.Initialize());
            Assert.Throws<ArgumentNullException>(() => new SettingsRepository(""));
        }
    }
}
