/*
 * Sample keyboard settings view model, for design-time data, that passes the display area provider
 * to its base together with a fixed list of seven language entries and an empty second list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleKeyboardSettingsViewModel : KeyboardSettingsViewModel
    {
        /// <summary>
        /// Each entry gets three strings, two labels and a file name, and the list order is the
        /// order the base receives.
        /// </summary>
        public SampleKeyboardSettingsViewModel(IDisplayAreaProvider displayAreaProvider) : base(
            displayAreaProvider,
            new List<KeyboardLanguageSelectionViewModel>
                {
                    new KeyboardLanguageSelectionViewModel("English", "English", "en.kbd"),
                    new KeyboardLanguageSelectionViewModel("French", "French", "fr.kbd"),
                    new KeyboardLanguageSelectionViewModel("German", "German", "de.kbd"),
                    new KeyboardLanguageSelectionViewModel("Italian", "Italian", "it.kbd"),
                    new KeyboardLanguageSelectionViewModel("Spanish", "Spanish", "es.kbd"),
                    new KeyboardLanguageSelectionViewModel("Swedish", "Swedish", "sv.kbd"),
                    new KeyboardLanguageSelectionViewModel("Norwegian", "Norwegian", "da.kb")
                },
            new List<KeyboardLanguageSelectionViewModel>())
        {
        }
    }
}
