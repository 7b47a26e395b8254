using System;
using System.Collections.Generic;

namespace ZalreRia.SharedComponents.WordPrediction.Models.Prediction
{
    /// <summary>
    /// The predictions made for a text; none when the engine gave no result.
    /// </summary>
    public class PredictionEventArgs : EventArgs
    {
        public PredictionEventArgs(string text, IEnumerable<IPredictionItem> predictions)
        {
            Text = text;
            Predictions = predictions ?? new IPredictionItem[0];
        }

        public string Text { get; private set; }

        public IEnumerable<IPredictionItem> Predictions { get; private set; }
    }
}
