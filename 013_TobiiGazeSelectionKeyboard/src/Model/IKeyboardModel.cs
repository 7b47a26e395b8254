/*
 * Contract for the keyboard model. It raises events for sent key codes, predictions and prediction
 * page navigation, and switches word prediction and the Latin alphabet. It also loads a prediction
 * language pack, keeps registered keyboard and current-word view models, releases sticky and
 * locking keys, and clears prediction context.
 */
using System;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Keyboard.ViewModels;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public interface IKeyboardModel : IDisposable
    {
        event EventHandler<KeyCodeSentEventArgs> KeyCodeSent;

        event EventHandler<PredictionsSentEventArgs> PredictionsFromMindreadingEvent;
        event EventHandler<EventArgs> NextWordPredictionPageRequested;

        event EventHandler<EventArgs> PreviousWordPredictionPageRequested;

        bool UseWordPrediction { get; set; }

        bool UseLatinAlphabet { get; set; }

        void LoadWordPredictionLanguage(string languagePack);

        void RegisterKeyboardViewModel(IKeyboardViewModel keyboardViewModel);

        void UnregisterKeyboardViewModel(IKeyboardViewModel keyboardViewModel);

        void RegisterCurrentWordViewModel(CurrentWordViewModel currentWordViewModel);

        void ReleaseAllStickyKeys();

        void ReleaseAllLockingKeys();

        /// <summary>
        /// These two calls attach and detach the model from low-level hooks. They are meant to be
        /// used as a pair.
        /// </summary>
        void UnsubscribeFromLowLevelHooks();
        void SubscribeToLowLevelHooks();

        void ClearWordPredictionContext();
    }
}
