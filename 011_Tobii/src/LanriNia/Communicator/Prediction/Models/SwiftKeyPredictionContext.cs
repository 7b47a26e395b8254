/*
 * Runs word prediction over a SwiftKey session through short-lived commands. Each operation gets a
 * fresh command from the command factory, runs it against this context, and disposes it, and the
 * command reads Session, Selector and SearchType back from here. Construction creates the session
 * from the license, hooks the SDK log event and, when a setting asks for it, rebuilds the user's
 * prediction data. LoadLanguage and Unload run matching sequences over punctuation, the language
 * pack, the Japanese predictor and parameters, and the dynamic models, with _currentLanguage
 * gating Unload. An SDK error log mentioning a formatting error sets the recovery flag for the
 * next construction and raises CorruptedFilesDetected.
 */
namespace LanriNia.Communicator.Prediction.Models
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;

    using global::ZalreRia.SharedComponents.Extensions;

    using global::Tobii.GazeSelection.WordPrediction.Models;
    using global::Tobii.GazeSelection.WordPrediction.Models.Punctuation;
    using global::ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

    using SwiftKeyCommands;
    using global::Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;

    using global::Tobii.GazeSelection.Common;
    using global::Tobii.GazeSelection.Common.Settings;

    using global::LanriNia.Communicator.Utilities.Files;
    using global::ZalreRia.SharedComponents.WordPrediction.Utilities;

    using TouchType.TextPrediction;

    [ExcludeFromCodeCoverage]
    internal class SwiftKeyPredictionContext : ISwiftKeyPredictionContext
    {
        /// <summary>
        /// Learned dynamic model in the user directory; recovery moves it into the tmp subfolder
        /// and then puts it back.
        /// </summary>
        private const string _fileToMove = "dynamic.lm";
        private const string _tmpFolder = "tmp";
        public const string DefaultPunctuationFileName = @"default\punctuation_default.json";
        public const string PunctuationFileName = "punctuation.json";
        public const string RomanjiPredictorFileName = "romaji1.5.json";
        private const string JapaneseLanguagePackName = "ja_JP";
        /// <summary>
        /// Same limit passed to both the load and unload dynamic-model commands, so the two calls
        /// match.
        /// </summary>
        private const int DynamicModelMaxNSize = 4;

        private readonly ICommandFactory _commandFactory;
        private readonly string _languagePackInstallationFolder;
        private readonly ISettingsStore _settingsStore;
        private readonly string _license;
        private readonly string _userDirectoryPath;
        /// <summary>
        /// User-directory files that recovery deletes outright, unlike dynamic.lm, which it keeps.
        /// </summary>
        private readonly List<string> _filesToDelete = new List<string> { ".config", "learned.json" };
        /// <summary>
        /// Initial all-models selector; the constructor always replaces it with one that filters
        /// out emoji models.
        /// </summary>
        private readonly ModelSelector _selector = ModelSelectors.AllModels;
        /// <summary>
        /// Language passed to the last LoadLanguage; while null, Unload returns at once and
        /// SearchType stays Default.
        /// </summary>
        private string _currentLanguage;
        private bool _disposed;
        private ISwiftKeySession _session;
        private ISwiftKeySdk _swiftKeySdk;

        /// <summary>
        /// The public constructor builds the default command factory from the directory wrapper;
        /// the internal one lets a different factory be supplied.
        /// </summary>
        public SwiftKeyPredictionContext(ISettingsStore settingsStore, string license, string userDirectoryPath, string languagePackInstallationFolder, ISwiftKeySdk swiftKeySdk, IDirectoryWrapper directoryWrapper)
            : this(settingsStore, license, userDirectoryPath, languagePackInstallationFolder, swiftKeySdk, new DefaultCommandFactory(directoryWrapper))
        {
        }

        internal SwiftKeyPredictionContext(ISettingsStore settingsStore,
                                           string license,
                                           string userDirectoryPath,
                                           string languagePackInstallationFolder,
                                           ISwiftKeySdk swiftKeySdk,
                                           ICommandFactory commandFactory)
        {
            _settingsStore = settingsStore;
            _license = license;
            _userDirectoryPath = userDirectoryPath;
            _languagePackInstallationFolder = languagePackInstallationFolder;
            _swiftKeySdk = swiftKeySdk;
            _commandFactory = commandFactory;

            // The session must exist before the recovery check, because recovery runs commands
            // that use it.
            _session = _swiftKeySdk.CreateSession(_license);

            // Keeps every model whose tags contain no EMOJI in any case; for example, tags
            // {"Emoji-Pack"} upper-case to EMOJI-PACK, so that model is excluded.
            _selector = new ModelSelector(tags => !tags.Any(s => s.ToUpperInvariant().Contains("EMOJI")));

            RegisterLogger();
            // Runs after the log handler is hooked, so SDK errors raised during recovery still
            // pass through OnSwiftKeyOnLogEventEvent.
            CheckForCurruptedData();
        }

        public event EventHandler<EventArgs> CorruptedFilesDetected;

        /// <summary>
        /// Set by GeneratePredictions; when the command's Result is null, an empty collection is
        /// stored instead of null.
        /// </summary>
        public ReadOnlyCollection<IPredictionItem> Predictions { get; protected set; }

        public ModelSelector Selector
        {
            get
            {
                return _selector;
            }
        }

        public ISwiftKeySession Session
        {
            get
            {
                return _session;
            }
        }

        /// <summary>
        /// Only ja_JP switches to the filtered CJ engine. Before any language is loaded, and for
        /// every other language, Default is returned.
        /// </summary>
        public PredictionSearchType SearchType
        {
            get
            {
                if (_currentLanguage != null && _currentLanguage.Equals(JapaneseLanguagePackName))
                {
                    return PredictionSearchType.CJEngineWithFilter;
                }

                return PredictionSearchType.Default;
            }
        }

        /// <summary>
        /// Applies the emoji-excluding selector to the session. A NullReferenceException, such as
        /// one after Dispose has cleared _session, is only logged as a warning.
        /// </summary>
        public void DisableEmoji()
        {
            try
            {
                _session.EnableModels(Selector);
            }
            catch (NullReferenceException e)
            {
                Logger.Warning("Problem occured during disabling emoji: " + e.Message);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the command's Result after running it on the input, before the using block
        /// disposes the command.
        /// </summary>
        public CorrectPunctuationActionType[] GenerateAutoCorrectionSteps(string input)
        {
            using (var punctuateCommand = _commandFactory.GetPunctuateCommand())
            {
                punctuateCommand.Run(this, input);
                return punctuateCommand.Result;
            }
        }

        public IPredictionItem[] GeneratePredictions(string input,
                                                     int predictionsCount,
                                                     CapitalizationHint capitalization,
                                                     bool onlyLowerCase,
                                                     VerbatimMode verbatimMode)
        {
            // SearchType is read at this call, so the search mode follows whichever language is
            // currently loaded.
            using (var predictCommand = _commandFactory.GetPredictCommand(predictionsCount, capitalization, onlyLowerCase, verbatimMode, SearchType))
            {
                predictCommand.Run(this, input);

                if (predictCommand.Result != null)
                {
                    Predictions = new ReadOnlyCollection<IPredictionItem>(predictCommand.Result);
                }
                else
                {
                    Predictions = new List<IPredictionItem>().AsReadOnly();
                }

                // Returns the raw Result, which may be null, while Predictions holds a non-null
                // collection.
                return predictCommand.Result;
            }
        }

        /// <summary>
        /// Order matters: the default punctuation loads first, then the pack's own punctuation,
        /// then the language model, then the Japanese extras, and last the user's dynamic models.
        /// _currentLanguage is recorded only after all of these calls.
        /// </summary>
        public void LoadLanguage(string language)
        {
            var lpPath = Path.Combine(_languagePackInstallationFolder, Utilities.GetLanguagePackFromLanguage(language));
            var defaultPunctuationPath = Path.Combine(_languagePackInstallationFolder, DefaultPunctuationFileName);
            var punctuationPath = Path.Combine(lpPath, PunctuationFileName);
            var predictorPath = Path.Combine(lpPath, RomanjiPredictorFileName);

            LoadPunctuation(defaultPunctuationPath);
            LoadPunctuation(punctuationPath);
            LoadPredictions(lpPath);
            // string.Equals here is ordinal and case-sensitive, so only the exact string ja_JP
            // adds the romaji predictor and the Japanese parameters.
            if (language.Equals(JapaneseLanguagePackName))
            {
                LoadPredictor(predictorPath);
                LoadJapaneseParameters();
            }
            LoadDynamicModels();

            _currentLanguage = language;
        }

        public void SaveLearnedPredictions()
        {
            using (var command = _commandFactory.GetTrainerWriteCommand())
            {
                command.Run(this, string.Empty);
            }
        }

        public void TrainPredictionWith(string text)
        {
            using (var command = _commandFactory.GetTrainPredictionCommand())
            {
                command.Run(this, text);
            }
        }

        /// <summary>
        /// Unload first saves learned data and releases the models. The clear command then works on
        /// the user directory, and afterwards the language is loaded again.
        /// </summary>
        public void ClearTrainedPredictions()
        {
            Unload();
            using (var command = _commandFactory.GetClearTrainedPredictionCommand())
            {
                command.Run(this, _userDirectoryPath);
            }

            LoadLanguage(Utilities.GetLanguagePackFromLanguage(_currentLanguage));
        }

        /// <summary>
        /// Returns at once if no language has been loaded. Otherwise it saves learned predictions,
        /// then releases parameters, dynamic models, predictor, language pack and the pack's
        /// punctuation, roughly the reverse of LoadLanguage.
        /// </summary>
        public void Unload()
        {
            if (_currentLanguage == null)
            {
                return;
            }
            var lpPath = Path.Combine(_languagePackInstallationFolder, Utilities.GetLanguagePackFromLanguage(_currentLanguage));
            var punctuationPath = Path.Combine(lpPath, PunctuationFileName);

            // Saving comes before the dynamic models are unloaded, while the learned data is still
            // loaded in the session.
            SaveLearnedPredictions();
            UnloadParameters();
            UnloadDynamicModels();
            UnloadPredictor();
            UnloadPredictions(lpPath);
            UnloadPunctuation(punctuationPath);
        }

        /// <summary>
        /// _disposed makes repeated calls do nothing. The first call unhooks the SDK log event,
        /// disposes the session and drops both references. Work happens only when disposing is
        /// true; the class declares no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                UnRegisterLogger();
                if (Session != null)
                {
                    Session.Dispose();
                }

                _session = null;
                _swiftKeySdk = null;
                _disposed = true;
            }
        }

        protected void RegisterLogger()
        {
            _swiftKeySdk.OnLogEvent += OnSwiftKeyOnLogEventEvent;
        }

        protected virtual void UnRegisterLogger()
        {
            _swiftKeySdk.OnLogEvent -= OnSwiftKeyOnLogEventEvent;
        }

        private void LoadDynamicModels()
        {
            using (var command = _commandFactory.GetLoadDynamicModelsCommand(_userDirectoryPath, DynamicModelMaxNSize))
            {
                command.Run(this, string.Empty);
            }
        }

        private void LoadPredictions(string path)
        {
            using (var command = _commandFactory.GetLoadCommand())
            {
                command.Run(this, path);
            }
        }

        private void LoadPunctuation(string path)
        {
            using (var command = _commandFactory.GetLoadPunctuationCommand())
            {
                command.Run(this, path);
            }
        }

        private void LoadPredictor(string path)
        {
            using (var command = _commandFactory.GetLoadPredictorCommand())
            {
                command.Run(this, path);
            }
        }

        private void UnloadParameters()
        {
            // Called from Unload for every language, so any values set by LoadJapaneseParameters
            // go through Parameters.Reset before the next load.
            _session.Parameters.Reset();
        }

        /// <summary>
        /// Sets input-model, tokenization, CJ filter and result options on the session for
        /// Japanese. It is called only from LoadLanguage, after the romaji predictor has loaded.
        /// </summary>
        private void LoadJapaneseParameters()
        {
            _session.Parameters["input-model", "anykey-probability"].Of<double>().Value = 0.00003;
            _session.Parameters["input-model", "multi-term-leniency"].Of<double>().Value = 45.0f;
            _session.Parameters["input-model", "node-expansion-limit"].Of<uint>().Value = 15;
            _session.Parameters["input-model", "prefix-candidate-limit"].Of<uint>().Value = 50000;
            _session.Parameters["input-model", "prefix-skip-probability"].Of<double>().Value = 0.001f;
            _session.Parameters["input-model", "skip-probability"].Of<double>().Value = 0.0f;
            _session.Parameters["input-model", "swap-probability"].Of<double>().Value = 0.0000041f;
            _session.Parameters["tokenization", "use-stochastic-tokenizer"].Of<bool>().Value = true;
            _session.Parameters["cjfilter", "partial-probability"].Of<double>().Value = 0.1f;
            _session.Parameters["cjfilter", "partial-skip-probability"].Of<double>().Value = 0.001f;
            _session.Parameters["cjfilter", "max-correction-rank"].Of<uint>().Value = 1;
            _session.Parameters["cjfilter", "max-multi-term-rank"].Of<uint>().Value = 10;
            _session.Parameters["cjfilter", "max-prefix-rank"].Of<uint>().Value = 3;
            _session.Parameters["cjfilter", "max-partial-rank"].Of<uint>().Value = 50;
            _session.Parameters["results", "num-exact-match-limit"].Of<uint>().Value = 3;
            _session.Parameters["results", "exact-match-threshold"].Of<double>().Value = 0.1f;
        }

        private void UnloadDynamicModels()
        {
            using (var command = _commandFactory.GetUnloadDynamicModelsCommand(_userDirectoryPath, DynamicModelMaxNSize))
            {
                command.Run(this, string.Empty);
            }
        }

        private void UnloadPredictions(string path)
        {
            using (var command = _commandFactory.GetUnloadCommand())
            {
                command.Run(this, path);
            }
        }

        private void UnloadPunctuation(string path)
        {
            using (var command = _commandFactory.GetUnloadPunctuationCommand())
            {
                command.Run(this, path);
            }
        }

        private void UnloadPredictor()
        {
            using (var command = _commandFactory.GetUnloadPredictorCommand())
            {
                command.Run(this, string.Empty);
            }
        }

        /// <summary>
        /// Does nothing unless the recovery setting is true. If it is, the method deletes the
        /// config and learned files and moves dynamic.lm into tmp. It then loads, saves and unloads
        /// the dynamic models without that file and moves the kept file back. Finally it removes
        /// tmp and clears the setting.
        /// </summary>
        private void CheckForCurruptedData()
        {
            try
            {
                if (_settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.RecoverCorruptedPredictionData))
                {
                    foreach (string file in _filesToDelete)
                    {
                        File.Delete(Path.Combine(_userDirectoryPath, file));
                    }

                    var tmpPath = Path.Combine(_userDirectoryPath, _tmpFolder);

                    // CreateDirectory does nothing if tmp already exists, for instance after an
                    // earlier failed run.
                    Directory.CreateDirectory(tmpPath);
                    var modelExists = File.Exists(Path.Combine(_userDirectoryPath, _fileToMove));
                    if (modelExists)
                    {
                        File.Move(Path.Combine(_userDirectoryPath, _fileToMove), Path.Combine(tmpPath, _fileToMove));
                    }

                    LoadDynamicModels();
                    SaveLearnedPredictions();
                    UnloadDynamicModels();
                    // File.Move throws when the destination exists, so whatever the save wrote at
                    // the original path is deleted before the kept model moves back.
                    if (modelExists)
                    {
                        File.Delete(Path.Combine(_userDirectoryPath, _fileToMove));
                        File.Move(Path.Combine(tmpPath, _fileToMove), Path.Combine(_userDirectoryPath, _fileToMove));
                    }

                    // Non-recursive Delete needs an empty folder, which holds once dynamic.lm has
                    // moved back out.
                    Directory.Delete(tmpPath);

                    // Cleared only after every step succeeds; if any step throws, the flag stays
                    // true and recovery runs again on the next construction.
                    _settingsStore.StoreValue(GazeSelectionSettings.RecoverCorruptedPredictionData, false);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to fix corrupted prediction data.", e);
                // On failure, a model still kept in tmp is moved back over any file at the
                // original path. The tmp folder and the recovery flag are left as they are.
                var parkedModel = Path.Combine(_userDirectoryPath, _tmpFolder, _fileToMove);
                try
                {
                    if (File.Exists(parkedModel))
                    {
                        File.Delete(Path.Combine(_userDirectoryPath, _fileToMove));
                        File.Move(parkedModel, Path.Combine(_userDirectoryPath, _fileToMove));
                    }
                }
                catch (Exception restoreException)
                {
                    Logger.Error("Failed to restore learned prediction model.", restoreException);
                }
            }
        }

        /// <summary>
        /// Routes SDK log messages to the logger by level; levels without a case are dropped.
        /// </summary>
        private void OnSwiftKeyOnLogEventEvent(LogLevel level, string message)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    Logger.Debug(message);
                    break;

                case LogLevel.Warning:
                    Logger.Warning(message);
                    break;

                case LogLevel.Error:
                    Logger.Error(message);
                    // The match is case-insensitive: "Formatting Error" lower-cases to "formatting
                    // error". The recovery flag makes the next constructed context rebuild the
                    // data. Two keyboard settings are also reset to None and false, and everything
                    // is written to file at once.
                    if (message.ToLowerInvariant().Contains("formatting error"))
                    {
                        _settingsStore.StoreValue(GazeSelectionSettings.RecoverCorruptedPredictionData, true);
                        _settingsStore.StoreValue(GazeSelectionSettings.KeyboardDockside, KeyboardDockSide.None);
                        _settingsStore.StoreValue(GazeSelectionSettings.CloseKeyboardOnEnterClick, false);
                        SettingsStorageHandler.WriteSettingsToFile(_settingsStore);
                        // Raised only after the settings have been written, so subscribers see the
                        // stored recovery flag.
                        CorruptedFilesDetected.Raise(this, EventArgs.Empty);
                    }

                    break;
            }
        } // OnSwiftKeyOnLogEventEvent
    }
}
