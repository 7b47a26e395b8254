/*
 * A sample key view model built on a real timer activator and the global settings store. It is an
 * 'a' character key labelled "A", with symbol "Enter", and it shows a sample current word.
 */
namespace Tobii.GazeSelection.Keyboard.Views.SampleData
{
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;
    using Common;
    using Common.Keyboard;
    using Common.Selection;
    using Common.Settings;
    using Model;
    using ViewModels;

    public class SampleKeyboardKeyViewModel : KeyboardKeyViewModel
    {
        public SampleKeyboardKeyViewModel()
            : base(new TimerDelayedActivator(new TimestampedTimer(), SettingsStore.Instance, null), new CurrentWordViewModel(), "A", new CharacterKey('a'), KeyStyle.Regular, null, null)
        {
            KeySymbol = "Enter";
            CurrentWord = new SampleCurrentWordViewModel();
            ShowCurrentWord = true;
        }
    }
}
