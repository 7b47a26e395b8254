using System;
using System.IO;
using Tobii.GazeSelection.Common.Settings;
using Xunit;

namespace Tobii.GazeSelection.Common.Tests
{
    // The store is the program's singleton, so all its tests stay in this one (serial) class.
    public class SettingsStoreTests : IDisposable
    {
        private readonly ISettingsStore _store = SettingsStore.Instance;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "gazeselection-" + Guid.NewGuid().ToString("N"));

        private string SettingsFile => Path.Combine(_folder, "settings.xml");

        public void Dispose()
        {
            _store.ClearSettingsWithoutNotifyingSettingsChanged();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void SettingsAreSavedToTheirFileAndReadBack()
        {
            _store.StoreValue(GazeSelectionSettings.TaskbarWidth, 123);
            _store.StoreValue(GazeSelectionSettings.ActivationMethod, ActivationMethod.Switch);
            _store.StoreValue(GazeSelectionSettings.StandardScalingVelocity, 2.5);
            _store.StoreValue(GazeSelectionSettings.IsGlobalPause, true);

            SettingsStorageHandler.WriteSettingsToFile(_store, SettingsFile);
            _store.ClearSettingsWithoutNotifyingSettingsChanged();
            Assert.Equal(100, _store.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth));

            var report = SettingsStorageHandler.ReadSettingsFromFile(_store, SettingsFile);

            Assert.True(report.SettingsParsedWithNoErrors);
            Assert.Equal(123, _store.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth));
            Assert.Equal(ActivationMethod.Switch, _store.GetValueOrDefault(GazeSelectionSettings.ActivationMethod));
            Assert.Equal(2.5, _store.GetValueOrDefault(GazeSelectionSettings.StandardScalingVelocity));
            // Not a setting that is saved to file.
            Assert.False(_store.GetValueOrDefault(GazeSelectionSettings.IsGlobalPause));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<Settings><TaskbarWidth>140")]
        public void AMissingOrBrokenFileIsReportedAndLeavesTheDefaults(string content)
        {
            if (content != null)
            {
                Directory.CreateDirectory(_folder);
                File.WriteAllText(SettingsFile, content);
            }

            var report = SettingsStorageHandler.ReadSettingsFromFile(_store, SettingsFile);

            Assert.False(report.SettingsParsedWithNoErrors);
            Assert.NotNull(report.Error);
            Assert.Equal(100, _store.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth));
        }

        [Fact]
        public void UnknownAndUnreadableEntriesAreReportedWhileTheOthersAreRead()
        {
            var report = SettingsStorageHandler.ReadSettingsFromXml(_store,
                "<Settings><NoSuchSetting>1</NoSuchSetting><TaskbarWidth>wide</TaskbarWidth><ActivationMethod>switch</ActivationMethod><InteractionDwellTime>700</InteractionDwellTime></Settings>");

            Assert.Equal(new[] { "NoSuchSetting" }, report.NonExistingSettings);
            Assert.Equal(new[] { "TaskbarWidth" }, report.ErroneousSettings);
            Assert.Equal(100, _store.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth));
            Assert.Equal(ActivationMethod.Switch, _store.GetValueOrDefault(GazeSelectionSettings.ActivationMethod));
            Assert.Equal(700, _store.GetValueOrDefault(GazeSelectionSettings.InteractionDwellTime));
        }

        [Fact]
        public void TextWithAnAmpersandOrAnAccentReadsBackAsWritten()
        {
            const string mapping = "Fran\u00e7ais & Co=fr_FR;";
            _store.StoreValue(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping, mapping);
            SettingsStorageHandler.WriteSettingsToFile(_store, SettingsFile);
            _store.ClearSettingsWithoutNotifyingSettingsChanged();

            Assert.True(SettingsStorageHandler.ReadSettingsFromFile(_store, SettingsFile).SettingsParsedWithNoErrors);
            Assert.Equal(mapping, _store.GetValueOrDefault(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping));

            _store.ClearSettingsWithoutNotifyingSettingsChanged();
            SettingsStorageHandler.ReadSettingsFromXml(_store, File.ReadAllText(SettingsFile));
            Assert.Equal(mapping, _store.GetValueOrDefault(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping));
        }

        [Fact]
        public void ListenersHearOnlyRealChanges()
        {
            var heard = 0;
            EventHandler<SettingsChangedEventArgs<int>> listener = (sender, e) => heard++;
            _store.RegisterSettingsChangedListener(GazeSelectionSettings.TaskbarWidth, listener);
            try
            {
                _store.StoreValue(GazeSelectionSettings.TaskbarWidth, 150);
                _store.StoreValue(GazeSelectionSettings.TaskbarWidth, 150);
                _store.StoreUntypedValueWithoutNotifyingSettingsChanged(GazeSelectionSettings.TaskbarWidth, 160);
            }
            finally
            {
                _store.UnregisterSettingsChangedListener(GazeSelectionSettings.TaskbarWidth, listener);
            }

            Assert.Equal(1, heard);
            Assert.Throws<InvalidOperationException>(() => _store.UnregisterSettingsChangedListener(GazeSelectionSettings.TaskbarWidth, listener));
        }
    }
}
