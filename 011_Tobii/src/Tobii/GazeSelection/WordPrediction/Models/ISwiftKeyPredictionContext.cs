/*
 * Declares the disposable context that holds one engine session together with its model selector,
 * search type and latest predictions. Commands read Session, Selector, Predictions and SearchType
 * from it. Callers use it to load or unload a language, produce predictions and auto-correction
 * steps, train on text, and save or clear learned data.
 */
using System;
using System.Collections.ObjectModel;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models
{
    internal interface ISwiftKeyPredictionContext : IDisposable
    {
        ReadOnlyCollection<IPredictionItem> Predictions { get; }
        
        ModelSelector Selector { get; }
        
        ISwiftKeySession Session { get; }
        
        PredictionSearchType SearchType { get; }

        void DisableEmoji();
        
        CorrectPunctuationActionType[] GenerateAutoCorrectionSteps(string input);

        IPredictionItem[] GeneratePredictions(string input, int predictionsCount, CapitalizationHint capitalization, bool onlyLowerCase, VerbatimMode verbatimMode);

        void LoadLanguage(string language);

        void Unload();
        
        void SaveLearnedPredictions();

        void TrainPredictionWith(string text);

        void ClearTrainedPredictions();
    }
}
