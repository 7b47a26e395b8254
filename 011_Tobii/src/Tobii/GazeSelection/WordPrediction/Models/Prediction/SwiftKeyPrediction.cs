/*
 * Adapts the prediction context to the shared IPrediction contract: predictions are produced
 * through the context and announced with PredictionChanged, display text is read back from the
 * context's stored predictions, and training calls go straight to it. The constructor subscribes
 * to option changes, so a new CurrentLanguagePack unloads and reloads the context's language.
 * Dispose removes that subscription and disposes the context, which this class therefore owns.
 */
using System;
using System.ComponentModel;
using TouchType.TextPrediction;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;

namespace Tobii.GazeSelection.WordPrediction.Models.Prediction
{
    internal class SwiftKeyPrediction : IPrediction
    {
        private readonly ISwiftKeyPredictionContext _context;
        private IPredictionOptions _options;
        private bool _disposed;
        /// <summary>
        /// How many predictions to request; it starts at the options' maximum and changes only
        /// through SetPredictionsCount.
        /// </summary>
        private int _predictionsCount;

        public SwiftKeyPrediction(ISwiftKeyPredictionContext context, IPredictionOptions options)
        {
            _context = context;
            _options = options;
            _predictionsCount = _options.MaxPredictionCount;

            options.PropertyChanged += PredictionOptionsChanged;
        }

        public event EventHandler<PredictionEventArgs> PredictionChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string GetDisplayText(int index)
        {
            // Out-of-range indexes and a null prediction list both give an empty string instead of
            // throwing.
            if (_context.Predictions == null || index < 0 || _context.Predictions.Count <= index)
            {
                return string.Empty;
            }

            return _context.Predictions[index].FullPrediction;
        }

        public PredictionResultItem GetPredictionItemCorrection(string context, string prediction)
        {
            return PredictionResultItemFactory.CreatePredictionResultItem(context, prediction);
        }

        public void GenerateNewPredictions(string text, bool onlyLowercase)
        {
            // The capitalization hint is fixed to NONE and the verbatim mode to DYNAMIC, so only
            // the count and the lowercase flag vary per call.
            var predictions = _context.GeneratePredictions(text, _predictionsCount, CapitalizationHint.NONE, onlyLowercase, VerbatimMode.DYNAMIC);
            PredictionChanged?.Invoke(this, new PredictionEventArgs(text, predictions));
        }

        /// <summary>
        /// Clamps the request to the options' maximum, while zero or negative values leave the
        /// current count alone. With a maximum of 5, a request of 8 gives 5, 3 gives 3, and 0 keeps
        /// whatever was set before.
        /// </summary>
        public void SetPredictionsCount(int predictions)
        {
            if (predictions > _options.MaxPredictionCount)
            {
                _predictionsCount = _options.MaxPredictionCount;
                return;
            }

            if (predictions > 0)
            {
                _predictionsCount = predictions;
            }
        }

        public void TrainPrediction(string context)
        {
            // Null, empty or whitespace-only text is not trained on, and trailing whitespace is
            // trimmed before training.
            if (!string.IsNullOrWhiteSpace(context))
            {
                _context.TrainPredictionWith(context.TrimEnd());
            }
        }

        public void ClearTrainedPredictions()
        {
            _context.ClearTrainedPredictions();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_options != null)
                    {
                        _options.PropertyChanged -= PredictionOptionsChanged;
                        _options = null;
                    }

                    _context.Dispose();
                }

                _disposed = true;
            }
        }

        private void PredictionOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a language-pack change matters; the old language is unloaded before the new
            // pack is loaded from the options.
            if (e.PropertyName == "CurrentLanguagePack")
            {
                _context.Unload();
                _context.LoadLanguage(_options.CurrentLanguagePack);
            }
        }
    }
}
