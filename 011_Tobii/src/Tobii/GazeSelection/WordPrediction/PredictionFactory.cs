/*
 * Builds a KeyboardManager whose prediction object and auto-correction handler share one engine
 * context. It checks the language pack name, creates the context from the license and folders,
 * then builds the prediction and correction objects. After that it loads the language and turns
 * off emoji before returning the manager. Each creation step is a protected virtual method, so a
 * subclass can replace any single part.
 */
using System;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.WordPrediction.Models;
using Tobii.GazeSelection.WordPrediction.Models.Prediction;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction
{
    internal class PredictionFactory : IPredictionFactory
    {
        public IKeyboardManager CreateKeyboardManager(string license, string languagePackInstallationFolder, IPredictionOptions options, IDirectoryWrapper directoryWrapper)
        {
            // A null, empty or whitespace pack name is rejected before any object is built; the
            // exception message is only the property name.
            if (String.IsNullOrWhiteSpace(options.CurrentLanguagePack))
            {
                throw new ArgumentException("CurrentLanguagePack");
            }

            // User data for the context comes from options.SettingsFolderPath.
            var context = CreateContext(license, options.SettingsFolderPath, languagePackInstallationFolder, directoryWrapper);
            var prediction = GetSwiftKeyPrediction(options, context);
            var correctionHandler = CreateAutoCorrectionHandler(context);

            // The prediction and correction objects already hold the context, so the language is
            // loaded afterwards on that shared instance.
            context.LoadLanguage(options.CurrentLanguagePack);
            context.DisableEmoji();

            return CreateKeyboardManager(prediction, options, correctionHandler);
        }

        protected virtual IPrediction GetSwiftKeyPrediction(IPredictionOptions options, ISwiftKeyPredictionContext context)
        {
            return new SwiftKeyPrediction(context, options);
        }

        protected virtual ISwiftKeyPredictionContext CreateContext(string license, string userSettingsPath, string languagePackInstallationFolder, IDirectoryWrapper directoryWrapper)
        {
            // Settings are read from the SettingsStore singleton, and each context gets its own
            // new SDK wrapper.
            return new SwiftKeyPredictionContext(SettingsStore.Instance, license, userSettingsPath, languagePackInstallationFolder, new SwiftKeySdk(), directoryWrapper);
        }

        protected virtual IAutoCorrectionHandler CreateAutoCorrectionHandler(ISwiftKeyPredictionContext context)
        {
            return new AutoCorrectionHandler(context);
        }

        protected virtual IKeyboardManager CreateKeyboardManager(IPrediction prediction, IPredictionOptions options, IAutoCorrectionHandler correctionHandler)
        {
            return new KeyboardManager(prediction, options, correctionHandler);
        }
    }
}
