/*
 * Declares the public word-prediction contract: two events, explicit register and unregister calls
 * for prediction-changed handlers, language loading, context clearing, closing, and text entry.
 * Text can be entered as typed text or as a chosen prediction, and can be removed by single
 * backspaces or by word backspaces.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common.Keyboard;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

namespace Tobii.GazeSelection.WordPrediction
{
    public interface IWordPrediction
    {
        event EventHandler<EventArgs> ClearPredictionArea;

        event EventHandler<EventArgs> CorruptedFilesDetected;
        
        void RegisterPredictionChangedEvent(EventHandler<PredictionEventArgs> eventHandler);

        void UnregisterPredictionChangedEvent(EventHandler<PredictionEventArgs> eventHandler);

        void LoadLanguage(string languagePack);
        
        void ClearContext();

        void Close();

        void WriteText(string text);

        void WritePredictedText(string predictedText);
        
        void Backspace();
        
        void BackspaceWord(IEnumerable<KeyPress> keyPressSequence);
    }
}
