/*
 * Produces predictions for Japanese input and stores them in Result. It does no lower-casing and
 * no sentence-start capitalization. The filter is built once with no capitalization hint, verbatim
 * mode ADD and continuous search, and is reused for every call. Input is normalized and split at
 * its last space into context and current word. Each returned string is converted from half-width
 * to full-width characters.
 */
using System;
using System.Linq;
using TouchType.TextPrediction;
using LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using SwiftKeyPrediction = ZalreRia.SharedComponents.WordPrediction.Models.Prediction.IPredictionItem;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal class PredictJapanese : CommandWithResult<SwiftKeyPrediction[]>
    {
        private const int DefaultNResults = 20;
        private bool _disposed;

        private ResultsFilter _filter;

        public PredictJapanese(int predictionsCount)
        {
            // Defaults to twenty results when the count is zero or less.
            var resultsCount = predictionsCount > 0 ? predictionsCount : DefaultNResults;
            _filter = new ResultsFilter(
                resultsCount, 
                CapitalizationHint.NoIdea, 
                VerbatimMode.ADD,
                PredictionSearchType.Continuous
                );
        }

        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs in the finally block even if releasing the filter throws, and the
            // flag makes any repeat call do nothing.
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
            var currentWord = string.Empty;
            var context_ = string.Empty;
            if (!string.IsNullOrEmpty(arguments))
            {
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
                var result = context.Session.Predictor.GetPredictions(sequence, history, _filter);
                // Items are built from the converted string alone, so each one has probability 0
                // and a "verbatim" tag. Size, separators and term breaks are left unset.
                Result = result.Select(p => new SwiftKeyPredictionItem(CharacterWidth.HalfToFullWidth(p.FullPrediction)))
                    .ToArray();
            }
        }
    }
}
