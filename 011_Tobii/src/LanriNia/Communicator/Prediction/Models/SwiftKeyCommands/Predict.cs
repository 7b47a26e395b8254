/*
 * Produces word predictions for typed text and stores them in Result. The constructor fixes the
 * result count, capitalization hint and verbatim mode in a results filter. Execute normalizes the
 * input and lowers the first letter of single-word input. It then splits the text into preceding
 * context and the word being typed, and asks the session predictor for matches through the filter.
 * When the context starts a sentence and lower-case-only mode is off, the filter switches to an
 * initial upper-case hint. Dispose releases the filter.
 */
using System;
using System.Globalization;
using System.Linq;
using TouchType.TextPrediction;
using LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using SwiftKeyPrediction = ZalreRia.SharedComponents.WordPrediction.Models.Prediction.IPredictionItem;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal class Predict : CommandWithResult<SwiftKeyPrediction[]>
    {
        private const int DefaultNResults = 6;
        private readonly bool _onlyLowerCase;
        private bool _disposed;

        private ResultsFilter _filter;

        public Predict(
            int predictionsCount, 
            CapitalizationHint capitalization, 
            bool onlyLowerCase, 
            VerbatimMode verbatimMode)
        {
            _onlyLowerCase = onlyLowerCase;
            // A count of zero or less falls back to six results.
            var resultsCount = predictionsCount > 0 ? predictionsCount : DefaultNResults;
            _filter = new ResultsFilter(resultsCount, capitalization, verbatimMode);
        }

        protected override void Dispose(bool disposing)
        {
            // The flag stops the filter being released twice, and the finally block still runs
            // base cleanup if the filter's Dispose throws.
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
            arguments = global::ZalreRia.SharedComponents.WordPrediction.Utilities.Utilities.NormalizeInput(arguments);
            // Input without a space, such as "Hello", becomes "hello", so the first word is
            // predicted in lower case.
            if (ShouldPredictAsLowerCaseLetter(arguments))
            {
                arguments = FirstLetterToLower(arguments);
            }

            var currentWord = string.Empty;
            var context_ = string.Empty;
            if (!string.IsNullOrEmpty(arguments))
            {
                // Example: in "hello wor" the last space is at index 5, which gives context
                // "hello" and current word "wor" once the leading space is trimmed. With no space,
                // pos becomes 0, so the whole text is the current word and the context is empty.
                var pos = arguments.LastIndexOf(' ');
                if (pos < 0)
                {
                    pos = 0;
                }
                context_ = arguments.Substring(0, pos);
                currentWord = arguments.Substring(pos, arguments.Length - pos).Trim();
            }

            using (Sequence sequence = context.Session.Tokenizer.Split(context_))
            using (TouchHistory history = new TouchHistory(currentWord))
            {
                var predictor = context.Session.Predictor;
                var currentContext = context.Session.Tokenizer.SplitContextCurrentWord(arguments, DefaultNResults);
                if (context.Session.SentenceSegmenter.IsSentenceInitial(currentContext.Context) &&
                    !_onlyLowerCase)
                {
                    // Replaces the stored filter, so after a sentence-initial call the initial
                    // upper-case hint stays for every later call on this instance; the prior
                    // filter is disposed here.
                    var previousFilter = _filter;
                    _filter = _filter.With(CapitalizationHint.InitialUpperCase);
                    if (!ReferenceEquals(previousFilter, _filter))
                    {
                        previousFilter.Dispose();
                    }
                }
                var result = predictor.GetPredictions(sequence, history, _filter);
                // Each engine prediction is copied into a wrapper item that carries its
                // probability, size, separators, tags and term breaks.
                Result = result.Select(p => new SwiftKeyPredictionItem(p))
                    .ToArray();
            }
        }

        private bool ShouldPredictAsLowerCaseLetter(string text)
        {
            return !string.IsNullOrEmpty(text) && !text.Contains(" ");
        }

        private string FirstLetterToLower(string text)
        {
            if (text == null)
            {
                return null;
            }
            // A one-character string is lowered whole, and empty text also reaches this path and
            // comes back empty.
            if (text.Length > 1)
            {
                return char.ToLower(text[0], CultureInfo.InvariantCulture) + text.Substring(1);
            }
            return text.ToLower(CultureInfo.InvariantCulture);
        }
    }
}
