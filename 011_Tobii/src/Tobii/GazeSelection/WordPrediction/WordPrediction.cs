using System;
using System.Collections.Generic;
using System.Globalization;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

namespace Tobii.GazeSelection.WordPrediction
{
    /// <summary>
    /// Word prediction for the gaze keyboard: typed and chosen text goes through the prediction
    /// handler into the focused application. Until a language is loaded, or when prediction cannot
    /// start, text is sent to the application as it is.
    /// </summary>
    public class WordPrediction : IWordPrediction
    {
        private readonly ISettingsStore _settingsStore;
        private readonly IPredictionHandler _predictionHandler;
        private readonly KeyboardEmulatorTargetWindow _targetWindow;
        private IPrediction _prediction;

        public WordPrediction(ISettingsStore settingsStore, IKeyboardEmulator keyboardEmulator)
            : this(settingsStore, PredictionHandler.Instance, new KeyboardEmulatorTargetWindow(keyboardEmulator))
        {
        }

        internal WordPrediction(ISettingsStore settingsStore, IPredictionHandler predictionHandler, KeyboardEmulatorTargetWindow targetWindow)
        {
            _settingsStore = settingsStore;
            _predictionHandler = predictionHandler;
            _targetWindow = targetWindow;
            // The prediction context flags corrupted learned files in this setting.
            _settingsStore.RegisterSettingsChangedListener(GazeSelectionSettings.RecoverCorruptedPredictionData, OnRecoverCorruptedPredictionDataChanged);
        }

        public event EventHandler<EventArgs> ClearPredictionArea;

        public event EventHandler<EventArgs> CorruptedFilesDetected;

        private event EventHandler<PredictionEventArgs> PredictionChanged;

        public void RegisterPredictionChangedEvent(EventHandler<PredictionEventArgs> eventHandler)
        {
            PredictionChanged += eventHandler;
        }

        public void UnregisterPredictionChangedEvent(EventHandler<PredictionEventArgs> eventHandler)
        {
            PredictionChanged -= eventHandler;
        }

        /// <summary>
        /// The first load sets up the handler from the settings; no SwiftKey licence is known to the
        /// program, so the handler's own licence path decides whether prediction starts.
        /// </summary>
        public void LoadLanguage(string languagePack)
        {
            try
            {
                if (_predictionHandler.PredictionOption == null)
                {
                    _predictionHandler.Initialize(null, _settingsStore.GetValueOrDefault(GazeSelectionSettings.LanguagePacksPath), CultureInfo.CurrentUICulture.Name);
                    _predictionHandler.UserLoggedIn(_settingsStore.GetValueOrDefault(GazeSelectionSettings.UserDirectoryPath));
                }

                var options = _predictionHandler.PredictionOption;
                options.SettingsFolderPath = _settingsStore.GetValueOrDefault(GazeSelectionSettings.UserDirectoryPath);
                options.MaxPredictionCount = _settingsStore.GetValueOrDefault(GazeSelectionSettings.MaxPredictionCount);
                options.AutoCorrect = _settingsStore.GetValueOrDefault(GazeSelectionSettings.WordPredictionUseAutocorrect);
                options.IsPredictionActive = !string.IsNullOrEmpty(languagePack);
                options.CurrentLanguagePack = languagePack;

                var keyboardManager = _predictionHandler.KeyboardManager;
                keyboardManager.CurrentLanguage = languagePack;
                if (_prediction != keyboardManager.Prediction)
                {
                    _prediction = keyboardManager.Prediction;
                    _prediction.PredictionChanged += OnPredictionChanged;
                }
            }
            catch (Exception e)
            {
                Log.Warn("Word prediction is not available for language pack '" + languagePack + "'.", e);
            }

            ClearPredictionArea.Raise(this, EventArgs.Empty);
        }

        public void ClearContext()
        {
            _targetWindow.Clear();
        }

        public void Close()
        {
            _settingsStore.UnregisterSettingsChangedListener(GazeSelectionSettings.RecoverCorruptedPredictionData, OnRecoverCorruptedPredictionDataChanged);
            if (_prediction != null)
            {
                _prediction.PredictionChanged -= OnPredictionChanged;
                _prediction = null;
            }

            _predictionHandler.Dispose();
        }

        public void WriteText(string text)
        {
            if (_prediction == null || !_predictionHandler.PreprocessText(text, _targetWindow, false))
            {
                _targetWindow.Write(text);
                GenerateNewPredictions();
            }
        }

        public void WritePredictedText(string predictedText)
        {
            if (_prediction == null)
            {
                _targetWindow.Write(predictedText);
            }
            else if (!_predictionHandler.PreprocessText(predictedText, _targetWindow, true))
            {
                _predictionHandler.KeyboardManager.WritePredictedText(predictedText, _targetWindow);
            }
        }

        public void Backspace()
        {
            _targetWindow.Backspace();
            GenerateNewPredictions();
        }

        public void BackspaceWord(IEnumerable<KeyPress> keyPressSequence)
        {
            _targetWindow.BackspaceWord(keyPressSequence);
            GenerateNewPredictions();
        }

        private void GenerateNewPredictions()
        {
            if (_prediction != null)
            {
                _predictionHandler.GenerateNewPredictions(_targetWindow.Context, !_targetWindow.ShouldMakeUppercaseOnEmptyContext());
            }
        }

        private void OnRecoverCorruptedPredictionDataChanged(object sender, SettingsChangedEventArgs<bool> e)
        {
            if (e.NewValue)
            {
                CorruptedFilesDetected.Raise(this, EventArgs.Empty);
            }
        }

        private void OnPredictionChanged(object sender, PredictionEventArgs e)
        {
            PredictionChanged.Raise(this, e);
        }
    }
}
