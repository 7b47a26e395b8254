/*
 * Runs one SwiftKey session for a single language at a time. Loading a language fills the session
 * with punctuation, prediction, an optional Japanese predictor and the user's adaptive dynamic
 * models; Unload saves what was learned and then takes them out again. Each operation is a
 * short-lived command from the factory, run against this context and then disposed. Run logs and
 * swallows failures, so these methods keep going after a failed step. SDK error logs that mention
 * a formatting error set a settings flag, and the next construction repairs the user's learned
 * files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models
{
    internal class SwiftKeyPredictionContext: ISwiftKeyPredictionContext
    {
        /// <summary>
        /// Relative to the language pack installation folder; loaded first for every language.
        /// </summary>
        public const string DefaultPunctuationFileName = @"default\punctuation_default.json";
        /// <summary>
        /// Used both as a search pattern when loading and, joined to the pack folder, as the path
        /// given when unloading.
        /// </summary>
        public const string PunctuationFileNamePattern = @"punctuation*.json";
        public const string RomanjiPredictorFileName = "romaji1.5.json";
        private const string LangCodeJaJp = "ja_JP";
        private const string LangCodeZhCn = "zh_CN";
        private const string LangCodeZhTw = "zh_TW";
        private const string LangCodeZhHk = "zh_HK";
        private const string ImputTypePinyin = "pinyin";
        /// <summary>
        /// N-gram order for the user's dynamic models; the same value is used when loading and when
        /// unloading.
        /// </summary>
        private const int DynamicModelMaxNSize = 4;
        private readonly ICommandFactory _commandFactory;
        private readonly string _languagePackInstallationFolder;
        private readonly ISettingsStore _settingsStore;
        private readonly string _license;
        private readonly string _userDirectoryPath;
        private string _currentLanguage;
        private bool _disposed;
        private ISwiftKeySession _session;
        private ISwiftKeySdk _swiftKeySdk;

        /// <summary>
        /// File names inside the user directory that CheckForCurruptedData parks, deletes or
        /// restores.
        /// </summary>
        private const string FileToMove = "dynamic.lm";
        private readonly List<string> _filesToDelete = new List<string> { ".config", "learned.json" };
        private const string TmpFolder = "tmp";

        /// <summary>
        /// Lookup is case-sensitive with the default comparer; codes not listed here, e.g. en_US,
        /// give English.
        /// </summary>
        private readonly Dictionary<string, PredictionSearchType> _predictionSearchTypeDictionary = new Dictionary<string, PredictionSearchType>
        {
            { LangCodeJaJp, PredictionSearchType.Japanese },
            { LangCodeZhCn, PredictionSearchType.ChineseSimplified },
            { LangCodeZhTw, PredictionSearchType.ChineseTraditionalTaiwan },
            { LangCodeZhHk, PredictionSearchType.ChineseTraditionalHongKong }
        };

        /// <summary>
        /// Starts as AllModels, but the constructor replaces it with a filter that excludes emoji
        /// models, so that filter is what Selector returns.
        /// </summary>
        private readonly ModelSelector _selector = ModelSelectors.AllModels;
        
        # region Public Properties

        /// <summary>
        /// Set after each GeneratePredictions call, to an empty list when the command produced no
        /// result; null until the first call.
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

        public PredictionSearchType SearchType
        {
            get
            {
                // English is the fallback both for a null current language, meaning nothing has
                // been loaded yet, and for any code missing from the map.
                var searchType = PredictionSearchType.English;
                if (_currentLanguage != null && _predictionSearchTypeDictionary.ContainsKey(_currentLanguage))
                {
                    _predictionSearchTypeDictionary.TryGetValue(_currentLanguage, out searchType);
                }
                return searchType;
            }
        }

        public event EventHandler<EventArgs> CorruptedFilesDetected;
        /// <summary>
        /// Disables emojis prediction, can be enabled (if possible) after the models are reloaded.
        /// </summary>
        public void DisableEmoji()
        {
            try
            {
                // Re-enables models through the emoji-excluding selector; a null session, e.g.
                // after Dispose, throws NullReferenceException, which is only logged.
                _session.EnableModels(Selector);
            }
            catch (NullReferenceException e)
            {
                Logger.Warning("Problem occured during disabling emoji: " + e.Message);
            }
        }

        #endregion Public Properties


        #region Constructors

        public SwiftKeyPredictionContext(ISettingsStore settingsStore, string license, string userDirectoryPath,
            string languagePackInstallationFolder, ISwiftKeySdk swiftKeySdk, IDirectoryWrapper directoryWrapper) : this(settingsStore, license, userDirectoryPath, languagePackInstallationFolder, swiftKeySdk, new DefaultCommandFactory(directoryWrapper))
        {
        }

        internal SwiftKeyPredictionContext(ISettingsStore settingsStore, string license, string userDirectoryPath,
            string languagePackInstallationFolder, ISwiftKeySdk swiftKeySdk, ICommandFactory commandFactory)
        {
            _settingsStore = settingsStore;
            _license = license;
            _userDirectoryPath = userDirectoryPath;
            _languagePackInstallationFolder = languagePackInstallationFolder;
            _swiftKeySdk = swiftKeySdk;
            _commandFactory = commandFactory;

            // Created before anything else because the repair step below runs commands that use
            // Session.
            _session = _swiftKeySdk.CreateSession(_license);

            // Accepts a model only when none of its tags contains EMOJI in any letter case; e.g. a
            // model tagged en and Emoji_Flags is rejected.
            _selector = new ModelSelector(delegate(IEnumerable<string> tags)
            {
                return !Enumerable.Any(tags, delegate(string s)
                {
                    return s.ToUpperInvariant().Contains("EMOJI");
                });
            });
            // The logger is hooked before the repair runs, so SDK errors raised during repair
            // reach OnSwiftKeyOnLogEventEvent.
            RegisterLogger();
            CheckForCurruptedData();
        }
        #endregion Constructors


        #region Public Methods
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Generates correction suggestions for given input.
        /// </summary>
        public CorrectPunctuationActionType[] GenerateAutoCorrectionSteps(string input)
        {
            // Run swallows exceptions, so on failure Result holds whatever the command left there,
            // possibly null.
            using (var punctuateCommand = _commandFactory.GetPunctuateCommand())
            {
                punctuateCommand.Run(this, input);
                return punctuateCommand.Result;
            }
        }

        /// <summary>
        /// Generates predictions for given input.
        /// </summary>
        public IPredictionItem[] GeneratePredictions(string input, int predictionsCount,
            CapitalizationHint capitalization, bool onlyLowerCase, VerbatimMode verbatimMode)
        {
            using (var predictCommand = _commandFactory.GetPredictCommand(predictionsCount, capitalization, onlyLowerCase, verbatimMode, SearchType))
            {
                predictCommand.Run(this, input);
                // Keeps Predictions non-null for readers, while the return value passes a null
                // result through unchanged.
                if (predictCommand.Result != null)
                {
                    Predictions = new ReadOnlyCollection<IPredictionItem>(predictCommand.Result);
                }
                else
                {
                    Predictions = new List<IPredictionItem>().AsReadOnly();
                }
                return predictCommand.Result;
            }
        }

        /// <summary>
        /// Loads the language pack.
        /// </summary>
        /// <param name="language">Language to load</param>
        public void LoadLanguage(string language)
        {
            // The pack folder comes from the language; zh_CN, in any letter case, then switches to
            // its pinyin subfolder before the language-specific files are looked up.
            var languagePackFolder = Path.Combine(_languagePackInstallationFolder, Utilities.GetLanguagePackFromLanguage(language));
            LoadPunctuation(Path.Combine(_languagePackInstallationFolder, DefaultPunctuationFileName));
            if (language.Equals(LangCodeZhCn, StringComparison.OrdinalIgnoreCase)) languagePackFolder = Path.Combine(languagePackFolder, ImputTypePinyin);
            // Takes the first punctuation*.json in the order GetFiles returns; if there is none,
            // FirstOrDefault gives null and LoadPunctuation only logs an error. GetFiles throws
            // for a missing folder, and that exception escapes this method before _currentLanguage
            // changes.
            LoadPunctuation(Directory.GetFiles(languagePackFolder, PunctuationFileNamePattern).FirstOrDefault());
            LoadPredictions(languagePackFolder);
            if (language.Equals(LangCodeJaJp, StringComparison.OrdinalIgnoreCase))
            {
                LoadPredictor(Path.Combine(languagePackFolder, RomanjiPredictorFileName));
                LoadJapaneseParameters();
            }
            // Dynamic models come from the user directory rather than the pack, and are loaded
            // last for every language.
            LoadDynamicModels();

            // Recorded only after loading, so SearchType during the load still reflects the
            // previous language, and Unload does nothing until a load has got this far.
            _currentLanguage = language;
        }

        public void SaveLearnedPredictions()
        {
            using (var trainerWriteCommand = _commandFactory.GetTrainerWriteCommand())
            {
                trainerWriteCommand.Run(this, string.Empty);
            }
        }

        public void TrainPredictionWith(string text)
        {
            using (var trainPredictionCommand = _commandFactory.GetTrainPredictionCommand())
            {
                trainPredictionCommand.Run(this, text);
            }
        }

        public void ClearTrainedPredictions()
        {
            // Unload saves learned data first; it does not clear _currentLanguage, which the
            // reload below still reads.
            Unload();
            using (var trainPredictionCommand = _commandFactory.GetClearTrainedPredictionCommand())
            {
                // The user directory path is the argument that tells the command which folder to
                // clean.
                trainPredictionCommand.Run(this, _userDirectoryPath);
            }
            LoadLanguage(Utilities.GetLanguagePackFromLanguage(_currentLanguage));
        }

        /// <summary>
        /// Unloads the resources.
        /// </summary>
        public void Unload()
        {
            // Nothing has been loaded yet, so there is nothing to save or unload.
            if (_currentLanguage == null) return;

            var languagePackFolder = Path.Combine(_languagePackInstallationFolder, Utilities.GetLanguagePackFromLanguage(_currentLanguage));
            if (_currentLanguage.Equals(LangCodeZhCn, StringComparison.OrdinalIgnoreCase)) languagePackFolder = Path.Combine(languagePackFolder, ImputTypePinyin);
            // Learned data is written while the dynamic models are still loaded; the remaining
            // steps then run roughly in the reverse order of LoadLanguage.
            SaveLearnedPredictions();
            UnloadParameters();
            UnloadDynamicModels();
            UnloadPredictor();
            UnloadPredictions(languagePackFolder);
            // The path given is the pack folder joined with the file pattern, not a resolved file
            // name.
            UnloadPunctuation(Path.Combine(languagePackFolder, PunctuationFileNamePattern));
        }

        #endregion

        #region Protected methods

        protected virtual void Dispose(bool disposing)
        {
            // Only the first explicit dispose does any work; the SDK log handler is removed before
            // the session is disposed.
            if (disposing && !_disposed)
            {
                UnRegisterLogger();
                if (Session != null) Session.Dispose();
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

        #endregion Protected methods

        #region Private methods

        private void UnloadParameters()
        {
            // Resets the session parameters, which undoes LoadJapaneseParameters before another
            // language loads.
            _session.Parameters.Reset();
        }

        /// <summary>
        /// Writes fixed Japanese tuning values into the input-model, tokenization, cjfilter and
        /// results parameter groups; called only when ja_JP is loaded, after the romaji predictor.
        /// </summary>
        private void LoadJapaneseParameters()
        {
            // current JP prediction settings
            _session.Parameters["input-model", "anykey-probability"].Of<double>().Value = 0.00003;
            _session.Parameters["input-model", "multi-term-leniency"].Of<double>().Value = 45;
            _session.Parameters["input-model", "node-expansion-limit"].Of<uint>().Value = 15;
            _session.Parameters["input-model", "prefix-candidate-limit"].Of<uint>().Value = 50000;
            _session.Parameters["input-model", "prefix-skip-probability"].Of<double>().Value = 0.001f;
            _session.Parameters["input-model", "skip-probability"].Of<double>().Value = 0;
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

        private void LoadDynamicModels()
        {
            // Runs with empty arguments because the command takes its directory and order from the
            // factory call.
            using (var loadDynamicModelsCommand = _commandFactory.GetLoadDynamicModelsCommand(_userDirectoryPath, DynamicModelMaxNSize))
            {
                loadDynamicModelsCommand.Run(this, string.Empty);
            }
        }

        private void LoadPredictions(string path)
        {
            using (var loadCommand = _commandFactory.GetLoadCommand())
            {
                loadCommand.Run(this, path);
            }
        }

        private void LoadPunctuation(string path)
        {
            // Also reached when no language punctuation file was found; logging and returning
            // skips that step without stopping LoadLanguage.
            if (string.IsNullOrEmpty(path))
            {
                Logger.Error("Cannot load punctuation because file path is null");
                return;
            }
            using (var loadPunctuationCommand = _commandFactory.GetLoadPunctuationCommand())
            {
                loadPunctuationCommand.Run(this, path);
            }
        }

        private void LoadPredictor(string path)
        {
            using (var loadPredictorCommand = _commandFactory.GetLoadPredictorCommand())
            {
                loadPredictorCommand.Run(this, path);
            }
        }

        private void UnloadDynamicModels()
        {
            using (var unloadDynamicModelsCommand = _commandFactory.GetUnloadDynamicModelsCommand(_userDirectoryPath, DynamicModelMaxNSize))
            {
                unloadDynamicModelsCommand.Run(this, string.Empty);
            }
        }

        private void UnloadPredictions(string path)
        {
            using (var unloadCommand = _commandFactory.GetUnloadCommand())
            {
                unloadCommand.Run(this, path);
            }
        }

        private void UnloadPunctuation(string path)
        {
            using (var unloadPunctuationCommand = _commandFactory.GetUnloadPunctuationCommand())
            {
                unloadPunctuationCommand.Run(this, path);
            }
        }

        private void UnloadPredictor()
        {
            using (var unloadPredictorCommand = _commandFactory.GetUnloadPredictorCommand())
            {
                unloadPredictorCommand.Run(this, string.Empty);
            }
        }

        private void CheckForCurruptedData()
        {
            try
            {
                // Runs only when OnSwiftKeyOnLogEventEvent has set the flag after a formatting
                // error in an earlier session.
                if (_settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.RecoverCorruptedPredictionData))
                {
                    // File.Delete does nothing for a missing file, so absent files do not cause an
                    // error.
                    foreach (var cleaningFile in _filesToDelete)
                    {
                        File.Delete(Path.Combine(_userDirectoryPath, cleaningFile));
                    }

                    var tmpPath = Path.Combine(_userDirectoryPath, TmpFolder);
                    Directory.CreateDirectory(tmpPath);
                    // Trace when dynamic.lm exists: it is moved to tmp, and a dynamic model is
                    // loaded, saved and unloaded in the now empty location. The newly written file
                    // is then deleted and the parked one is moved back, leaving the user's
                    // original dynamic.lm in place.
                    var modelExists = File.Exists(Path.Combine(_userDirectoryPath, FileToMove));
                    if (modelExists) File.Move(Path.Combine(_userDirectoryPath, FileToMove), Path.Combine(tmpPath, FileToMove));
                    LoadDynamicModels();
                    SaveLearnedPredictions();
                    UnloadDynamicModels();
                    if (modelExists)
                    {
                        File.Delete(Path.Combine(_userDirectoryPath, FileToMove));
                        File.Move(Path.Combine(tmpPath, FileToMove), Path.Combine(_userDirectoryPath, FileToMove));
                    }
                    // Directory.Delete without recursion throws if tmp still holds files, which
                    // sends control to the catch.
                    Directory.Delete(tmpPath);
                    // The flag is cleared only here, so any failure above leaves it set and the
                    // repair runs again on the next construction.
                    _settingsStore.StoreValue(GazeSelectionSettings.RecoverCorruptedPredictionData, false);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to fix corrupted prediction data.", e);
                // If the model is still parked in tmp, it is moved back over whatever is at the
                // original location; errors here are logged and not rethrown.
                var parkedModel = Path.Combine(_userDirectoryPath, TmpFolder, FileToMove);
                try
                {
                    if (File.Exists(parkedModel))
                    {
                        File.Delete(Path.Combine(_userDirectoryPath, FileToMove));
                        File.Move(parkedModel, Path.Combine(_userDirectoryPath, FileToMove));
                    }
                }
                catch (Exception restoreException)
                {
                    Logger.Error("Failed to restore learned prediction model.", restoreException);
                }
            }
        }

        private void OnSwiftKeyOnLogEventEvent(LogLevel level, string message)
        {
            switch(level)
            {
                // OFF and any level not listed are ignored; the others go to the app's logger at
                // the matching level.
                case LogLevel.OFF:
                    break;
                case LogLevel.DEBUG:
                    Logger.Debug(message);
                    break;
                case LogLevel.WARN:
                    Logger.Warning(message);
                    break;
                case LogLevel.ERROR:
                    Logger.Error(message);
                    // This is a case-insensitive match. For example, an SDK message containing
                    // Formatting error sets the repair flag for the next construction and resets
                    // two keyboard settings. It also writes the settings to disk at once and
                    // raises CorruptedFilesDetected.
                    if (message.ToUpperInvariant().Contains("Formatting error".ToUpperInvariant()))
                    {
                        _settingsStore.StoreValue(
                            GazeSelectionSettings.RecoverCorruptedPredictionData, true);
                        _settingsStore.StoreValue(GazeSelectionSettings.KeyboardDockside, KeyboardDockSide.Bottom);
                        _settingsStore.StoreValue(GazeSelectionSettings.CloseKeyboardOnEnterClick, false);
                        SettingsStorageHandler.WriteSettingsToFile(_settingsStore);
                        CorruptedFilesDetected.Raise(this, EventArgs.Empty);
                    }
                    break;
                default:
                    return;
            }
        }
        #endregion Private methods
    }
}
