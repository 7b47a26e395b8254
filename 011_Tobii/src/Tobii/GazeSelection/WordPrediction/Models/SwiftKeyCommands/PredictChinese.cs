/*
 * Runs one prediction request for Chinese input. The text is normalized and split at its last
 * space into context and current word. The engine predicts with a unigram filter of 200 results
 * for the search type given at construction, and each prediction is converted from half-width to
 * full-width characters before being stored in Result. No case handling or sentence-start logic is
 * applied.
 */
using System;
using System.Linq;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class PredictChinese : CommandWithResult<IPredictionItem[]>
    {
        /// <summary>
        /// Fixed result count; no count is taken from the caller.
        /// </summary>
        private const int DefaultNResults = 200;
        private ResultsFilter _filter;
        private bool _disposed;

        public PredictChinese(PredictionSearchType type)
        {
            _filter = new ResultsFilter(DefaultNResults, CapitalizationHint.NONE, VerbatimMode.UNIGRAM, type);
        }

        /// <summary>
        /// Releases the filter, then runs the base dispose in a finally, and does both only once.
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
                // For example, "ab cd" gives context "ab" and current word "cd", and text with no
                // space gives an empty context.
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
