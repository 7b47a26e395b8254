/*
 * Event data carrying prediction strings, accepting either a sequence as given or a single string
 * wrapped in a one-item array.
 */
using System;
using System.Collections.Generic;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public class PredictionsSentEventArgs : EventArgs
    {
        public PredictionsSentEventArgs(IEnumerable<string> predictions)
        {
            Predictions = predictions;
        }

        public PredictionsSentEventArgs(string prediction)
        {
            Predictions = new[] { prediction };
        }

        public IEnumerable<string> Predictions { get; private set; }
    }
}
