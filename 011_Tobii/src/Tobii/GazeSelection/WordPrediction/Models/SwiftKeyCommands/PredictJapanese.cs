/*
 * Runs one prediction request for Japanese input. After normalizing, the text is split at its last
 * space into context and current word. The engine predicts with a unigram filter fixed to the
 * Japanese search type, and each result is widened from half-width to full-width characters into
 * Result.
 */
using System;
using System.Linq;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class PredictJapanese : CommandWithResult<IPredictionItem[]>
    {
        /// <summary>
        /// Used when the requested count is zero or negative, so 0 requests 20 results and 8
        /// requests 8.
        /// </summary>
        private const int DefaultNResults = 20;
        private ResultsFilter _filter;
        private bool _disposed;

        public PredictJapanese(int predictionsCount)
        {
            int numberOfPredictions = predictionsCount > 0 ? predictionsCount : DefaultNResults;
            _filter = new ResultsFilter(numberOfPredictions, CapitalizationHint.NONE, VerbatimMode.UNIGRAM, PredictionSearchType.JAPANESE);
        }

        /// <summary>
        /// The filter is released once, and the base dispose still runs if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    if (_filter != null)
                    {
                        _filter.Dispose();
                        _filter = null;
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }

                _disposed = true;
            }
        }

        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            arguments = Utilities.NormalizeInput(arguments);
            var currentWord = string.Empty;
            var textContext = string.Empty;
            if (!string.IsNullOrEmpty(arguments))
            {
                // With no space, splitterPosition 0 makes the context empty and the whole text the
                // current word. Otherwise the space itself goes to the current word and is trimmed
                // off.
                var splitterPosition = arguments.LastIndexOf(' ');
                if (splitterPosition < 0)
                {
                    splitterPosition = 0;
                }

                textContext = arguments.Substring(0, splitterPosition);
                currentWord = arguments.Substring(splitterPosition, arguments.Length - splitterPosition).Trim();
            }

            using (var sequence = context.Session.Tokenizer.Split(textContext))
            {
                using (var history = new TouchHistory(currentWord))
                {
                    var result = context.Session.Predictor.GetPredictions(sequence, history, _filter);
                    Result = result
                            .Select(p => (IPredictionItem)new SwiftKeyPredictionItem(CharacterWidth.HalfToFullWidth(p.FullPrediction)))
                            .ToArray();
                }
            }
        }
    }
}
