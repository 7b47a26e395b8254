/*
 * Adapts a word-prediction context to the IPrediction interface. Requests are passed to the
 * context, and new results are raised through PredictionChanged. The number of predictions
 * requested is capped by the options' MaxPredictionCount. The constructor subscribes to the
 * options' PropertyChanged so that a change of CurrentLanguagePack unloads the context and loads
 * the new language. Dispose removes that subscription and disposes the context.
 */
using System;
using System.ComponentModel;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

namespace LanriNia.Communicator.Prediction.Models.Prediction {
    internal class SwiftKeyPrediction : IPrediction {
        private readonly ISwiftKeyPredictionContext _context;
        private IPredictionOptions _options;
        private bool _disposed;
        private int _predictionsCount;

        public SwiftKeyPrediction(ISwiftKeyPredictionContext context, IPredictionOptions options) {
            _context = context;
            _options = options;
            // Starts at the maximum, so every request asks for the full cap until
            // SetPredictionsCount lowers it.
            _predictionsCount = _options.MaxPredictionCount;
            options.PropertyChanged += PredictionOptionsChanged;
        }

        public event EventHandler<PredictionEventArgs> PredictionChanged;

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string GetDisplayText(int index) {
            // A null list or an out-of-range index returns an empty string instead of throwing.
            if (_context.Predictions == null || index < 0 || _context.Predictions.Count <= index) {
                return string.Empty;
            }

            return _context.Predictions[index].FullPrediction;
        }

        public PredictionResultItem GetPredictionItemCorrection(string context, string prediction) {
            return PredictionResultItemFactory.CreatePredictionResultItem(context, prediction);
        }

        public void GenerateNewPredictions(string text, bool onlyLowercase) {
            var predictions = _context.GeneratePredictions(text, _predictionsCount,
                                                               TouchType.TextPrediction.CapitalizationHint.Text,
                                                               onlyLowercase,
                                                               TouchType.TextPrediction.VerbatimMode.VerbatimText);

            // Copying the delegate to a local means a subscriber removed after the null check
            // cannot cause a null invocation.
            var handler = PredictionChanged;
            if (handler != null) {
                handler(this, new PredictionEventArgs(text, predictions));
            }
        }

        /// <summary>
        /// With a maximum of 5, a request of 8 gives 5 and 3 gives 3. Zero or a negative value
        /// keeps the previous count.
        /// </summary>
        public void SetPredictionsCount(int predictions) {
            if (predictions > _options.MaxPredictionCount) {
                _predictionsCount = _options.MaxPredictionCount;
            } else if (predictions > 0) {
                _predictionsCount = predictions;
            }
        }

        public void TrainPrediction(string context) {
            // Null or whitespace-only text is not trained, and trailing whitespace is trimmed
            // before training.
            if (!string.IsNullOrWhiteSpace(context)) {
                _context.TrainPredictionWith(context.TrimEnd());
            }
        }

        public void ClearTrainedPredictions() {
            _context.ClearTrainedPredictions();
        }

        protected virtual void Dispose(bool disposing) {
            if (!_disposed) {
                if (disposing) {
                    if (_options != null) {
                        // Unsubscribing stops language changes from reaching a context that is
                        // about to be disposed.
                        _options.PropertyChanged -= PredictionOptionsChanged;
                        _options = null;
                    }

                    _context.Dispose();
                }

                _disposed = true;
            }
        }

        private void PredictionOptionsChanged(object sender, PropertyChangedEventArgs e) {
            // Other property changes, including MaxPredictionCount, are ignored here. The cap is
            // read again only in SetPredictionsCount.
            if (e.PropertyName == "CurrentLanguagePack") {
                _context.Unload();
                _context.LoadLanguage(_options.CurrentLanguagePack);
            }
        }
    }
}
