/*
 * A lazily created, process-wide entry point for word prediction. The keyboard manager is only
 * built on first access, from the license, install folder and options. So Initialize and then
 * UserLoggedIn must run before KeyboardManager or PreprocessText is used. PreprocessText sends
 * single characters or predictions to the keyboard manager and then refreshes predictions.
 * GenerateNewPredictions skips calls when no manager exists, inside a correction scope, or when
 * the text repeats the last one sent.
 */
using System;
using System.Security;
using Tobii.Internal.BuildInfo;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Models.LanguagePacks;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction
{
    public class PredictionHandler : IPredictionHandler
    {
        internal const string SettingsFolderName = "Prediction";
        #region Internal stuff

        /// <summary>
        /// Static and shared by every instance; Setup replaces it, which only matters until the
        /// keyboard manager is first created.
        /// </summary>
        private static IPredictionFactory _predictionFactory = new PredictionFactory();

        private readonly IDirectoryWrapper _directoryWrapper;
        private string _applicationLanguage;
        private IKeyboardManager _keyboardManager;
        private string _languagePackInstallationFolder;
        private SecureString _license;
        private ILanguagePackHandler _languagePackHandler;
        /// <summary>
        /// Last text sent for predictions. It starts empty, so a first request with empty text is
        /// skipped as a repeat.
        /// </summary>
        private string _recentTextToGeneratePredictions = string.Empty;
        
        /// <summary>
        /// Leaves the keyboard manager null so the KeyboardManager property builds it on first use.
        /// </summary>
        protected internal PredictionHandler() : this(null, new DirectoryWrapper())
        {
        }

        protected internal PredictionHandler(IKeyboardManager keyboardManager, IDirectoryWrapper directoryWrapper)
        {
            _keyboardManager = keyboardManager;
            _directoryWrapper = directoryWrapper;
        }

        #endregion

        /// <summary>
        /// The default Lazy mode lets only one thread create the instance.
        /// </summary>
        private static readonly Lazy<PredictionHandler> PredictionHandlerInstance = new Lazy<PredictionHandler>(() => new PredictionHandler());

        /// <summary>
        /// Static and never reset: once DisposeInstance sets it, every later Instance access
        /// throws.
        /// </summary>
        private static bool _isDisposed;

        internal static void Setup(IPredictionFactory predictionFactory)
        {
            _predictionFactory = predictionFactory;
        }

        public static PredictionHandler Instance
        {
            get
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException("PredictionHandler");
                }

                return PredictionHandlerInstance.Value;
            }
        }

         /// <summary>
         /// Reads PredictionOption, so it needs UserLoggedIn to have run.
         /// </summary>
         public bool IsApplicationLanguagePack
        {
            get { return PredictionOption.IsApplicationLanguagePack; }
        }

        /// <summary>
        /// On first access it reads _license and PredictionOption, which depend on Initialize and
        /// UserLoggedIn having run.
        /// </summary>
        public IKeyboardManager KeyboardManager
        {
            get
            {
                if (_keyboardManager == null)
                {
                    return _keyboardManager = _predictionFactory.CreateKeyboardManager(_license.AsString(), _languagePackInstallationFolder, PredictionOption, _directoryWrapper);
                }

                return _keyboardManager;
            }
        }

        public ILanguagePackHandler LanguagePackHandler
        {
            // Built once from the options, application language and folder in place at first
            // access.
            get { return _languagePackHandler ?? (_languagePackHandler = new LanguagePackHandler(PredictionOption, _applicationLanguage, _languagePackInstallationFolder, _directoryWrapper)); }
        }

        public IPredictionOptions PredictionOption { get; protected set; }

        /// <summary>
        /// Disposes the current instance first, then blocks further access through Instance.
        /// </summary>
        public static void DisposeInstance()
        {
            Instance.Dispose();
            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unlike the KeyboardManager property, this never creates a manager; without one it does
        /// nothing.
        /// </summary>
        public void GenerateNewPredictions(string text, bool onlyLowercaseOnEmptyContext)
        {
            if (_keyboardManager == null)
            {
                return;
            }

            if (CorrectionScope.InTheCorrectionScope)
            {
                return;
            }

            if (text == _recentTextToGeneratePredictions)
            {
                return;
            }
            
            _recentTextToGeneratePredictions = text;
            _keyboardManager.GenerateNewPredictions(text, null, onlyLowercaseOnEmptyContext);
        }

        /// <summary>
        /// The license is kept only as a read-only SecureString; the folder and application
        /// language are stored for later lazy creation.
        /// </summary>
        public void Initialize(string license, string languagePackInstallationFolder, string applicationLanguage)
        {
            if (!string.IsNullOrWhiteSpace(license))
            {
                _license = license.AsSecureString();
            }
            _license.MakeReadOnly();
            _languagePackInstallationFolder = languagePackInstallationFolder;
            _applicationLanguage = applicationLanguage;
        }

        /// <summary>
        /// Returns true when the text was handled here. It returns false inside a correction scope,
        /// when prediction is off, or for text longer than one character, leaving that text to the
        /// caller. Null or empty text still goes to the keyboard manager.
        /// </summary>
        public bool PreprocessText(string text, ITargetWindow targetWindow, bool isPrediction)
        {
            if (CorrectionScope.InTheCorrectionScope)
            {
                return false;
            }

            if (!PredictionOption.IsPredictionActive)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(text))
            {
                if (text.Length > 1)
                {
                    return false;
                }
            }

            var keyboardManager = KeyboardManager;
            if (isPrediction)
            {
                keyboardManager.WritePredictedText(text, targetWindow);
            }
            else
            {
                
                keyboardManager.WriteText(text, targetWindow);
            }

            // The correction scope has closed by now, so this refresh is only skipped if the
            // context equals the last text sent.
            GenerateNewPredictions(targetWindow.Context, !targetWindow.ShouldMakeUppercaseOnEmptyContext());

            return true;
        }

        public void SaveSettings()
        {
            PredictionOption.Save();
        }

        public void UserLoggedIn(string userSettingsPath)
        {
            // A new options object is created at every login; the default implementation ignores
            // both arguments.
            PredictionOption = CreatePredictionOptions(userSettingsPath, _applicationLanguage);
        }

        public void UserLoggedOut()
        {
        }

        public void ClearTrainedPredictions()
        {
            KeyboardManager.Prediction.ClearTrainedPredictions();
        }

        protected virtual IPredictionOptions CreatePredictionOptions(string userSettingsPath, string applicationLanguage)
        {
            return new PredictionOptions();
        }

        /// <summary>
        /// References are nulled after disposal, so a second call finds them null and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_license != null)
                {
                    _license.Dispose();
                    _license = null;
                }
                if (_keyboardManager != null)
                {
                    _keyboardManager.Dispose();
                    _keyboardManager = null;
                }
            }
        }
    }
}
