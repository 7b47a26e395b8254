/*
 * Runs one prediction request for space-separated text. The input is normalized, a lone word gets
 * its first letter lowercased, and the text is split at its last space into context and current
 * word. The engine then predicts from the tokenized context, the current word and a results
 * filter. At a sentence start, a one-off filter with a FIRST capitalization hint replaces the
 * stored one unless only lowercase output was requested. Results are wrapped as prediction items
 * in Result.
 */
using System;
using System.Globalization;
using System.Linq;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class Predict : CommandWithResult<IPredictionItem[]>
    {
        private readonly bool _onlyLowerCase;
        /// <summary>
        /// Used when the requested count is zero or negative.
        /// </summary>
        private const int DefaultNResults = 6;
        private ResultsFilter _filter;
        private bool _disposed;

        public Predict(int predictionsCount, CapitalizationHint capitalization, bool onlyLowerCase, VerbatimMode verbatimMode)
        {
            _onlyLowerCase = onlyLowerCase;
            int numberOfPredictions = predictionsCount > 0 ? predictionsCount : DefaultNResults;
            _filter = new ResultsFilter(numberOfPredictions, capitalization, verbatimMode);
        }

        /// <summary>
        /// The filter is released first, and the base dispose runs in a finally so it still happens
        /// if releasing the filter throws.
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

            if (ShouldPredictAsLowerCaseLetter(arguments))
            {
                arguments = FirstLetterToLower(arguments);
            }

            var currentWord = string.Empty;
            var textContext = string.Empty;
            if (!string.IsNullOrEmpty(arguments))
            {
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
                    var prediction = context.Session.Predictor;
                    var filter = _filter;

                    var contextCurrentWord = context.Session.Tokenizer.SplitContextCurrentWord(arguments, 6);
                    if (context.Session.SentenceSegmenter.IsSentenceInitial(contextCurrentWord.Context) && !_onlyLowerCase)
                    {
                        // With() returns a new filter that is used for this call only and
                        // released afterwards.
                        filter = _filter.With(CapitalizationHint.FIRST);
                    }

                    try
                    {
                        var result = prediction.GetPredictions(sequence, history, filter);
                        Result = result.Select<TouchType.TextPrediction.Prediction, IPredictionItem>(p => new SwiftKeyPredictionItem(p)).ToArray();
                    }
                    finally
                    {
                        // Only the temporary sentence-start filter is disposed here; the stored
                        // filter lives until this command is disposed.
                        if (filter != _filter)
                        {
                            filter.Dispose();
                        }
                    }
                }
            }
        }

        private static bool ShouldPredictAsLowerCaseLetter(string text)
        {
            return !string.IsNullOrEmpty(text) && !text.Contains(" ");
        }

        private static string FirstLetterToLower(string text)
        {
            return text?.Length > 1 ? char.ToLower(text[0], CultureInfo.InvariantCulture) + text.Substring(1) : text?.ToLower(CultureInfo.InvariantCulture);
        }
    }
}
