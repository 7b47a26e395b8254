using System;

namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// Writes typed and predicted text into a target window through a prediction engine.
    /// </summary>
    public interface IKeyboardManager : IDisposable
    {
        IPrediction Prediction { get; }

        string CurrentLanguage { get; set; }

        void WritePredictedText(string predictText, ITargetWindow targetWindow);

        void WriteText(string inputText, ITargetWindow targetWindow);

        void GenerateNewPredictions(string context, string currentVerbatimInput, bool onlyLowercaseOnEmptyContext);
    }
}
