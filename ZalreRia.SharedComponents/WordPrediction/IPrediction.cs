using System;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// A prediction engine: makes predictions for a text, tells how to write a chosen one, and
    /// learns from written text.
    /// </summary>
    public interface IPrediction : IDisposable
    {
        event EventHandler<PredictionEventArgs> PredictionChanged;

        string GetDisplayText(int index);

        PredictionResultItem GetPredictionItemCorrection(string context, string prediction);

        void GenerateNewPredictions(string text, bool onlyLowercase);

        void SetPredictionsCount(int predictions);

        void TrainPrediction(string context);

        void ClearTrainedPredictions();
    }
}
