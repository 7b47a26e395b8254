/*
 * Contract a keyboard view model offers. It has events for key codes coming from the keyboard
 * model and for key presses from key view models. It also exposes its sticky and locking keys,
 * shift state, on-key output visibility and the word prediction view model.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Keyboard.Model;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public interface IKeyboardViewModel
    {
        event EventHandler<KeyCodeSentEventArgs> KeyCodeFromKeyboardModel;

        event EventHandler<KeyPressSentEventArgs> KeyPressFromKeyViewModel;

        IEnumerable<KeyBase> AllStickyKeys { get; }

        IEnumerable<KeyBase> AllLockingKeys { get; }

        bool IsShiftPressed { get; set; }

        bool OnKeyOutputVisible { get; }

        WordPredictionViewModel PredictionViewModel { get; set; }
    }
}
