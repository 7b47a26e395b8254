using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Taskbar.Model;
using Tobii.GazeSelection.Taskbar.ViewModels;
using Tobii.GazeSelection.Taskbar.Views;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.GazeSelection.Taskbar
{
    /// <summary>
    /// The settings task: shows the settings dialog and succeeds when it is saved or cancelled.
    /// Saved settings are written to the settings store and the settings file.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "SettingsPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SettingsPartial : IPartialWorkflow
    {
        private readonly ISettingsStore _settingsStore;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly ILocalizedResources _localizedResources;
        private readonly ManualTrigger<object> _done = new ManualTrigger<object>();
        private SettingsDialog _dialog;

        [ImportingConstructor]
        public SettingsPartial(ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider, ILocalizedResources localizedResources)
        {
            _settingsStore = settingsStore;
            _displayAreaProvider = displayAreaProvider;
            _localizedResources = localizedResources;
            StartState = new DelegateState<object>("SettingsPartial.StartState", _ => ShowDialog());
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            StartState.AddTransition(new Transition<object>(_done, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        private void ShowDialog()
        {
            var model = new TaskbarSettingsModel(_settingsStore);
            var keyboardSettings = new KeyboardSettingsViewModel(_displayAreaProvider,
                Languages(Path.Combine(AssemblyFolder, _settingsStore.GetValueOrDefault<string>(GazeSelectionSettings.DefaultKeyboardLanguageFolderName)), "*.kbd", false),
                Languages(_settingsStore.GetValueOrDefault<string>(GazeSelectionSettings.LanguagePacksPath), "*", true));
            var viewModel = new SettingsDialogViewModel(model, new ZoomSettingsViewModel(), keyboardSettings, _displayAreaProvider, _localizedResources);

            if (_dialog == null)
            {
                _dialog = new SettingsDialog();
            }

            _dialog.DataContext = viewModel;
            viewModel.Done += (sender, e) =>
            {
                if (e.HasChanged)
                {
                    model.PersistSettings();
                }

                _dialog.Hide();
                _done.Trigger(new Nil());
            };
            _dialog.Show();
        }

        private static string AssemblyFolder
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty; }
        }

        /// <summary>
        /// The languages found in a folder: keyboard layouts are files named for their culture
        /// (en.kbd), prediction language packs are folders named for theirs.
        /// </summary>
        private static IEnumerable<KeyboardLanguageSelectionViewModel> Languages(string folder, string pattern, bool folders)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return Enumerable.Empty<KeyboardLanguageSelectionViewModel>();
            }

            var paths = folders ? Directory.GetDirectories(folder, pattern) : Directory.GetFiles(folder, pattern);
            return paths.OrderBy(path => path).Select(path =>
            {
                var name = Path.GetFileNameWithoutExtension(path);
                return new KeyboardLanguageSelectionViewModel(name, FriendlyName(name), path);
            }).ToList();
        }

        private static string FriendlyName(string cultureName)
        {
            try
            {
                return CultureInfo.GetCultureInfo(cultureName).NativeName;
            }
            catch (CultureNotFoundException)
            {
                return cultureName;
            }
        }
    }
}
