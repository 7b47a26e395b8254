using System;

namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// Sets up word prediction for a licence, language pack folder and user, and passes typed text
    /// to it.
    /// </summary>
    public interface IPredictionHandler : IDisposable
    {
        IKeyboardManager KeyboardManager { get; }

        IPredictionOptions PredictionOption { get; }

        void Initialize(string license, string languagePackInstallationFolder, string applicationLanguage);

        void UserLoggedIn(string userSettingsPath);

        bool PreprocessText(string text, ITargetWindow targetWindow, bool isPrediction);

        void GenerateNewPredictions(string text, bool onlyLowercaseOnEmptyContext);
    }
}
