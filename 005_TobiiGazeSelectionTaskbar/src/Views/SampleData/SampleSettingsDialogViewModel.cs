/*
 * Sample settings dialog view model that builds the real TaskbarSettingsModel and sample settings
 * and keyboard view models, then passes them to the base dialog.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Taskbar.Model;
using Tobii.GazeSelection.Taskbar.ViewModels;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleSettingsDialogViewModel : SettingsDialogViewModel
    {
        /// <summary>
        /// MEF calls this constructor and supplies both parameters from its container; the settings
        /// model uses the shared SettingsStore.Instance instead of an injected store.
        /// </summary>
        [ImportingConstructor]
        public SampleSettingsDialogViewModel(IDisplayAreaProvider displayAreaProvider, ILocalizedResources localizedResources)
            : base(
                new TaskbarSettingsModel(SettingsStore.Instance),
                new SampleSettingsViewModel(),
                new SampleKeyboardSettingsViewModel(displayAreaProvider),
                displayAreaProvider,
                localizedResources)
        {
        }
    }
}
