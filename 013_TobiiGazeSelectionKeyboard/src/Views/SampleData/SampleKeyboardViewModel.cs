/*
 * A sample keyboard with one sample page. The given display area provider and settings store are
 * passed straight to the three-argument base KeyboardViewModel constructor.
 */
namespace Tobii.GazeSelection.Keyboard.Views.SampleData
{
    using System.Collections.Generic;
    using Common.DisplayAreaHandling;
    using Common.Settings;
    using ViewModels;

    public class SampleKeyboardViewModel : KeyboardViewModel
    {
        public SampleKeyboardViewModel(IDisplayAreaProvider displayAreaProvider, ISettingsStore settingsStore)
            : base(new List<KeyboardPageViewModel> { new SampleKeyboardPageViewModel() }, displayAreaProvider, settingsStore)
        {
        }
    }
}
