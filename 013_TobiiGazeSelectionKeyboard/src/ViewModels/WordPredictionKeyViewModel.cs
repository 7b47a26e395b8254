/*
 * Key view model for one word prediction slot. It passes no key, character, shortcut or actions
 * and an empty label to KeyboardKeyViewModel, and adds no members of its own.
 */
namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    using Model;

    using System.Windows.Input;

    using Common.Settings;

    using ZalreRia.SharedComponents.Extensions;
    using Common;
    using Common.Keyboard;

    public class WordPredictionKeyViewModel : KeyboardKeyViewModel
    {
        /// <summary>
        /// Internal, so only code in this assembly creates these keys.
        /// </summary>
        internal WordPredictionKeyViewModel(IActivationController activator, CurrentWordViewModel currentWordViewModel, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : base(activator, currentWordViewModel, KeyBase.NoKey, NoCharacterKey, NoShortcutCommandKey, NoActionsKey, string.Empty, false, false, false, false, true, keyStyle, soundPlayerWrapper, settingsStore)
        { }
    }
}
