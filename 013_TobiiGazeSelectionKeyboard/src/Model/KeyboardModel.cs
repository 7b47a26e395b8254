/*
 * Routes key presses from the on-screen keyboard either straight to the key emulator or through
 * word prediction, and clears the prediction context when typing focus likely moved. The keyboard
 * view model's key-press event drives the routing. Global keyboard and mouse hooks decide when the
 * context and the current word are reset. Prediction results are re-raised as plain strings.
 * Corrupted prediction files make the application restart. Callers must register the keyboard view
 * model before sticky or locking keys can be released, and must subscribe to the hooks before any
 * hook-driven clearing happens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Application;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.ViewModels;
using Tobii.GazeSelection.WordPrediction;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Localization;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

namespace Tobii.GazeSelection.Keyboard.Model
{
    /// <summary>
    /// Exported to MEF as IKeyboardModel, so the container builds it through the importing
    /// constructor rather than the test-friendly one.
    /// </summary>
    [Export(typeof(IKeyboardModel))]
    public class KeyboardModel : DisposableBase, IKeyboardModel
    {
        private readonly IWordPrediction _wordPrediction;
        private readonly IRestartable _restartableApplication;
        private readonly ILocalizedResources _localizedResources;
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
        private readonly IKeyboardEmulator _keyboardEmulator;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly KeyboardModelSpecialKeys _keyboardModelSpecialKeys;

        /// <summary>
        /// Snapshots of the view model's sticky and locking keys, taken at registration. They stay
        /// null until RegisterKeyboardViewModel runs.
        /// </summary>
        private HashSet<KeyBase> _allStickyKeys;
        private HashSet<KeyBase> _allLockingKeys;
        private IKeyboardViewModel _keyboardViewModel;
        private CurrentWordViewModel _currentWordViewModel;
        /// <summary>
        /// Guards against attaching the hook handlers twice, which would run each handler twice per
        /// key or click.
        /// </summary>
        private bool _isSubscribing;

        /// <summary>
        /// The three named imports are the keyboard-switch keys. The word prediction engine is
        /// built here from the shared settings store and the same emulator that sends keys.
        /// </summary>
        [ImportingConstructor]
        public KeyboardModel(
            ILowLevelHooksWrapper lowLevelHooksWrapper,
            IKeyboardEmulator keyboardEmulator,
            IDisplayAreaProvider displayAreaProvider,
            IRestartable appController,
            ILocalizedResources localizedResources,
            [Import("KeyboardSwitchKey")] Key keyboardSwitchKey,
            [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne")] Key keyboardSwitchKeyOne,
            [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo")] Key keyboardSwitchKeyTwo
            )
            : this(lowLevelHooksWrapper, keyboardEmulator, displayAreaProvider, keyboardSwitchKey, keyboardSwitchKeyOne, keyboardSwitchKeyTwo, new WordPrediction.WordPrediction(SettingsStore.Instance, keyboardEmulator),
                                   appController,
                                   localizedResources)
        {
        }

        public KeyboardModel(
            ILowLevelHooksWrapper lowLevelHooksWrapper,
            IKeyboardEmulator keyboardEmulator,
            IDisplayAreaProvider displayAreaProvider,
            Key keyboardSwitchKey,
            Key keyboardSwitchKeyOne,
            Key keyboardSwitchKeyTwo,
            IWordPrediction wordPrediction,
            IRestartable restartableApplication,
            ILocalizedResources localizedResources)
        {
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _keyboardEmulator = keyboardEmulator;
            _displayAreaProvider = displayAreaProvider;
            _wordPrediction = wordPrediction;
            _restartableApplication = restartableApplication;
            _localizedResources = localizedResources;
            // All three prediction subscriptions are made once, here. Dispose detaches only the
            // prediction-changed handler.
            _wordPrediction.RegisterPredictionChangedEvent(PredictionPredictionChanged);
            _wordPrediction.ClearPredictionArea += OnClearPredictionArea;
            wordPrediction.CorruptedFilesDetected += WordPredictionOnCorruptedFilesDetected;
            _keyboardModelSpecialKeys = new KeyboardModelSpecialKeys(keyboardSwitchKey, keyboardSwitchKeyOne, keyboardSwitchKeyTwo);
        }

        public event EventHandler<PredictionsSentEventArgs> PredictionsFromMindreadingEvent;

        public event EventHandler<KeyCodeSentEventArgs> KeyCodeSent;

        public event EventHandler<EventArgs> NextWordPredictionPageRequested;
        public event EventHandler<EventArgs> PreviousWordPredictionPageRequested;

        public bool UseWordPrediction { get; set;  }

        public bool UseLatinAlphabet { get; set; }

        public void LoadWordPredictionLanguage(string languagePack)
        {
            _wordPrediction.LoadLanguage(languagePack);
        }

        /// <summary>
        /// Only the most recently registered view model's sticky and locking key sets are kept,
        /// though every registered view model stays subscribed until unregistered.
        /// </summary>
        public void RegisterKeyboardViewModel(IKeyboardViewModel keyboardViewModel)
        {
            _keyboardViewModel = keyboardViewModel;
            _keyboardViewModel.KeyPressFromKeyViewModel += KeyboardViewModelOnKeyPressFromKeyViewModel;
            _allStickyKeys = new HashSet<KeyBase>(_keyboardViewModel.AllStickyKeys);
            _allLockingKeys = new HashSet<KeyBase>(_keyboardViewModel.AllLockingKeys);
        }

        public void RegisterCurrentWordViewModel(CurrentWordViewModel currentWordViewModel)
        {
            _currentWordViewModel = currentWordViewModel;
        }

        public void UnregisterKeyboardViewModel(IKeyboardViewModel keyboardViewModel)
        {
            keyboardViewModel.KeyPressFromKeyViewModel -= KeyboardViewModelOnKeyPressFromKeyViewModel;
        }

        /// <summary>
        /// Sends a release only for sticky keys currently pressed, so keys already up are not
        /// toggled. Does nothing before a view model is registered.
        /// </summary>
        public void ReleaseAllStickyKeys()
        {
            if (_allStickyKeys == null)
            {
                return;
            }

            foreach (var stickyKey in _allStickyKeys.Where(key => key.IsPressed))
            {
                _keyboardEmulator.Send(stickyKey.Release());
            }
        }

        public void ReleaseAllLockingKeys()
        {
            if (_allLockingKeys == null)
            {
                return;
            }

            foreach (var lockingKey in _allLockingKeys.Where(key => key.IsPressed))
            {
                _keyboardEmulator.Send(lockingKey.Release());
            }
        }

        public void SubscribeToLowLevelHooks()
        {
            if (!_isSubscribing)
            {
                _lowLevelHooksWrapper.KeyboardKeyPressed += KeyboardHookOnKeyChanged;
                _lowLevelHooksWrapper.MouseDown += MouseHookOnMouseDown;
                _isSubscribing = true;
            }
        }

        public void UnsubscribeFromLowLevelHooks()
        {
            _lowLevelHooksWrapper.KeyboardKeyPressed -= KeyboardHookOnKeyChanged;
            _lowLevelHooksWrapper.MouseDown -= MouseHookOnMouseDown;
            _isSubscribing = false;
        }

        /// <summary>
        /// Clears the engine context even when no view model is registered yet. The visible
        /// prediction list is cleared only once one exists.
        /// </summary>
        public void ClearWordPredictionContext()
        {
            _wordPrediction.ClearContext();
            
            if (_keyboardViewModel != null)
            {
                _keyboardViewModel.PredictionViewModel.ClearPredictions();
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_keyboardViewModel != null)
                {
                    _keyboardViewModel.KeyPressFromKeyViewModel -= KeyboardViewModelOnKeyPressFromKeyViewModel;
                }

                UnsubscribeFromLowLevelHooks();
                _wordPrediction.UnregisterPredictionChangedEvent(PredictionPredictionChanged);
                _wordPrediction.Close();
            }
        }

        /// <summary>
        /// Forwards the predictions lazily. The sequence is passed as-is to subscribers.
        /// </summary>
        protected virtual void OnPredictionsFromMindreadingEvent(IEnumerable<string> predictions)
        {
            var handler = PredictionsFromMindreadingEvent;
            if (handler != null)
            {
                handler(this, new PredictionsSentEventArgs(predictions));
            }
        }

        /// <summary>
        /// An empty sequence yields scan code 0, so it is never treated as Backspace. Only the
        /// first key press in the sequence is compared.
        /// </summary>
        private static bool IsBackSpaceKeyPressed(IEnumerable<KeyPress> keyPressSequence)
        {
            var keyPresses = keyPressSequence as KeyPress[] ?? keyPressSequence.ToArray();
            var scanCode = keyPresses.Any() ? keyPresses.First().ScanCodeInt : 0;
            var backSpaceScanCode = KeyPressFactory.ToKeyPressSequence(EditingKey.Backspace).First().ScanCodeInt;

            return scanCode == backSpaceScanCode;
        }

        private static bool IsControlKeysPressed()
        {
            return ModifierKey.Ctrl.IsPressed || ModifierKey.Alt.IsPressed || ModifierKey.AltGraph.IsPressed || SystemKey.Windows.IsPressed;
        }

        private void PredictionPredictionChanged(object sender, PredictionEventArgs e)
        {
            OnPredictionsFromMindreadingEvent(e.Predictions.Select(p => p.FullPrediction));
        }

        /// <summary>
        /// The checks run in a fixed order and the first match returns: Latin-alphabet mode,
        /// prediction key, Backspace, delete-word action, plain character, page keys, then raw
        /// send. Reordering changes behaviour, for example a Backspace key press would otherwise
        /// reach WriteText or the emulator.
        /// </summary>
        private void KeyboardViewModelOnKeyPressFromKeyViewModel(object sender, KeyPressSentEventArgs e)
        {
            if (UseWordPrediction)
            {
                var keyboardKeyViewModel = sender as KeyboardKeyViewModel;
                // The object casts make these reference comparisons against the shared key
                // instances, not value comparisons.
                if (keyboardKeyViewModel != null && 
                    keyboardKeyViewModel.IsLocking && 
                    (object)keyboardKeyViewModel.Key == (object)LockKey.LatinAlphabet)
                {
                    // The lock key's pressed state toggles the mode, so releasing the lock turns
                    // prediction routing back on.
                    UseLatinAlphabet = keyboardKeyViewModel.IsPressed;
                }

                // In Latin mode the context is cleared on every key so predictions from before the
                // switch are not reused, and keys bypass the engine.
                if (UseLatinAlphabet)
                {
                    ClearWordPredictionContext();
                    _keyboardEmulator.Send(e.KeyPressSequence);
                    return;
                }

                if (keyboardKeyViewModel != null && keyboardKeyViewModel.IsPrediction)
                {
                    // Held modifiers are released before writing a prediction so the inserted text
                    // is not turned into shortcuts or capitalised by a stuck modifier.
                    if (IsControlKeysPressed() || ModifierKey.Shift.IsPressed)
                    {
                        ReleaseAllStickyKeys();
                    }
                    
                    _wordPrediction.WritePredictedText(e.Character);
                    return;
                }

                if (IsBackSpaceKeyPressed(e.KeyPressSequence))
                {
                    _wordPrediction.Backspace();
                    return;
                }

                if (keyboardKeyViewModel != null && keyboardKeyViewModel.IsActions && (object)keyboardKeyViewModel.ActionsKey == (object)ActionsKey.BackspaceWord)
                {
                    _wordPrediction.BackspaceWord(e.KeyPressSequence);
                    return;
                }

                // Characters typed while Ctrl, Alt, AltGr or Windows is held are shortcuts, so
                // they fall through to the raw send instead of entering the prediction context.
                if (e.IsCharacter && !IsControlKeysPressed() && !_keyboardModelSpecialKeys.ShouldNotBePredicted.Contains(e.Character))
                {
                    _wordPrediction.WriteText(e.Character);
                    return;
                }

                if (keyboardKeyViewModel != null && (object)keyboardKeyViewModel.Key == (object)WordPredictionKey.NextPage)
                {
                    NextWordPredictionPageRequested.Raise(this, EventArgs.Empty);
                    return;
                }

                if (keyboardKeyViewModel != null && (object)keyboardKeyViewModel.Key == (object)WordPredictionKey.PreviousPage)
                {
                    PreviousWordPredictionPageRequested.Raise(this, EventArgs.Empty);
                    return;
                }

                _keyboardEmulator.Send(e.KeyPressSequence);
            }
            else
            {
                _keyboardEmulator.Send(e.KeyPressSequence);
            }
        }

        /// <summary>
        /// Runs for every hooked key message, not only key-down. Context clearing happens first,
        /// then every message is forwarded through KeyCodeSent.
        /// </summary>
        private void KeyboardHookOnKeyChanged(object sender, LowLevelKeyboardEventArgs e)
        {
            if (e.KeyMessage == KeyMessage.KeyDown && _keyboardModelSpecialKeys.ShouldClearPredictionContext.Contains(e.Key))
            {
                // Ignore ctrl + shift + left arrow
                if (!ModifierKey.Ctrl.IsPressed ||
                    !ModifierKey.Shift.IsPressed ||
                    e.Key != Key.Left)
                {
                    // Word prediction being off skips the engine reset, but the displayed current
                    // word is still cleared.
                    if (UseWordPrediction)
                    {
                        ClearWordPredictionContext();
                    }
                    ClearCurrentWord();
                }
            }
            
            var handler = KeyCodeSent;
            if (handler == null)
            {
                return;
            }

            // The key is normalised to its left-hand variant. The last argument is true unless the
            // key is one that must keep sticky modifiers held.
            handler(this, new KeyCodeSentEventArgs(this, e.Key.ToLeftKey(), e.KeyMessage, !_keyboardModelSpecialKeys.ShouldNotReleaseStickyKeys.Contains(e.Key)));
        }

        /// <summary>
        /// A click outside both the taskbar and the docked keyboard area is taken as a focus change
        /// that invalidates the current word. Clicks on the keyboard itself are key presses and
        /// must not reset anything.
        /// </summary>
        private void MouseHookOnMouseDown(object sender, LowLevelMouseEventArgs args)
        {
            // Hook coordinates are raw pixels while the blocking areas are device-independent, so
            // the point is converted before the containment tests.
            var pixelPoint = new PixelPoint(args.Point);
            var point = pixelPoint.ToDiuPoint();
            var winPoint = new Point(point.X, point.Y);
            var taskbarArea = BlockingAreaCalculator.CalculateTaskbarBlockingArea(_displayAreaProvider);
            var keyboardArea = BlockingAreaCalculator.CalculateKeyboardBlockingArea(SettingsStore.Instance.GetValueOrDefault<KeyboardDockSide>(GazeSelectionSettings.KeyboardDockside), _displayAreaProvider);

            if (!taskbarArea.Contains(winPoint) && !keyboardArea.Contains(winPoint))
            {
                if (UseWordPrediction)
                {
                    ClearWordPredictionContext();
                }
                ClearCurrentWord();
            }
        }

        private void OnClearPredictionArea(object sender, EventArgs e)
        {
            ClearWordPredictionContext();
            ClearCurrentWord();
        }

        private void ClearCurrentWord()
        {
            if (_currentWordViewModel != null)
            {
                _currentWordViewModel.ClearWord();
            }
        }

        /// <summary>
        /// A corrupted prediction file triggers a restart with a localized message instead of
        /// continuing with the current engine.
        /// </summary>
        private void WordPredictionOnCorruptedFilesDetected(object sender, EventArgs eventArgs)
        {
            var message = _localizedResources.GetTranslation("CorruptedWordPrediction");
            _restartableApplication.Restart(message);
        }
    }
}
