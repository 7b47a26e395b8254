/*
 * Shows word predictions on one row of keys. The prediction list is split into pages, and callers
 * can move forward or back with wraparound. UpdatePredictions rebuilds the pages and returns to
 * the first one. ShowPredictions writes the current page's words into the key texts and blanks any
 * keys left over. UpdateKeyboardSize resizes the page and keys from KeyboardSizeCalculator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.Model;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public class WordPredictionViewModel : KeyboardPageViewModel
    {
        /// <summary>
        /// Index into _predictionPages, reset to 0 whenever new predictions arrive.
        /// </summary>
        private int _predictionPageNumber;

        private readonly List<WordPredictionPage> _predictionPages = new List<WordPredictionPage>();

        public WordPredictionViewModel()
        {
            InitializeProperties();
            
            Rows = 1;
            PageHeight = KeyboardSizeCalculator.WordPredictionPageHeight;
        }

        /// <summary>
        /// Each key gets the given height. The settings store is assigned before the KeyboardSize
        /// listener is registered.
        /// </summary>
        public WordPredictionViewModel(IEnumerable<WordPredictionKeyViewModel> keys, double keyHeight, ISettingsStore settingsStore)
            : this()
        {
            SettingsStore = settingsStore;
            SettingsStore.RegisterSettingsChangedListener<KeyboardSize>(GazeSelectionSettings.KeyboardSize, KeyboardSizeChangedHandler);

            foreach (var k in keys)
            {
                k.Height = keyHeight;
                Keys.Add(k);
            }
        }


        public ObservableCollection<WordPredictionKeyViewModel> Keys { get; private set; }


        public void SetNextWordPredictionsPage()
        {
            // Wraps around, so with 3 pages index 2 goes to 0. With no pages, Count - 1 is -1 and
            // the index becomes 0.
            if (_predictionPageNumber < _predictionPages.Count - 1)
            {
                _predictionPageNumber += 1;
            }
            else
            {
                _predictionPageNumber = 0;
            }

            ShowPredictions();
        }

        public void SetPreviousWordPredictionsPage()
        {
            if (_predictionPageNumber > 0)
            {
                _predictionPageNumber -= 1;
            }
            else
            {
                // With 3 pages, index 0 goes to 2. With no pages the index becomes -1, but
                // ShowPredictions returns early when there are no pages, and UpdatePredictions
                // resets the index.
                _predictionPageNumber = _predictionPages.Count - 1;
            }

            ShowPredictions();
        }

        public void UpdatePredictions(IEnumerable<string> newPredictions)
        {
            _predictionPages.Clear();

            // Each chunk becomes one page. ShowPredictions fills keys from a page in order.
            var chunks = newPredictions.ToList().ChunkBy(Keys.Count);
            foreach (var c in chunks)
            {
                _predictionPages.Add(new WordPredictionPage(c));
            }

            // The old index could be past the new page count, so display restarts at the first
            // page.
            _predictionPageNumber = 0;
            ShowPredictions();
        }

        /// <summary>
        /// Only the key texts are blanked, and _predictionPages is kept. A later next or previous
        /// call shows the stored predictions again.
        /// </summary>
        public void ClearPredictions()
        {
            foreach (var key in Keys)
            {
                key.KeyText = string.Empty;
            }
        }

        /// <summary>
        /// Uses the current KeyboardSizeCalculator key height instead of the height passed to the
        /// constructor. The view is refreshed only when updateVisuals is true.
        /// </summary>
        public override void UpdateKeyboardSize(bool updateVisuals)
        {
            PageHeight = KeyboardSizeCalculator.WordPredictionPageHeight;
            foreach (var key in Keys)
            {
                key.Height = KeyboardSizeCalculator.KeyHeight;
            }
            if (updateVisuals)
            {
                CollectionViewSource.GetDefaultView(Keys).Refresh();
            }
        }

        private void InitializeProperties()
        {
            Keys = new ObservableCollection<WordPredictionKeyViewModel>();
        }

        private void ShowPredictions()
        {
            if (_predictionPages.Count == 0)
            {
                foreach (var wordPredictionKeyViewModel in Keys)
                {
                    wordPredictionKeyViewModel.KeyText = string.Empty;
                }

                return;
            }

            var currentPredictionIndex = 0;

            // Falls back to the first page if the index is past the end.
            var currentPredictionPage = _predictionPageNumber < _predictionPages.Count
                ? _predictionPages[_predictionPageNumber]
                : _predictionPages[0];

            foreach (var wordPredictionKeyViewModel in Keys)
            {
                // The index moves forward only when a prediction is used. For example, 4 keys and
                // a page of 2 give w1, w2, "", "".
                wordPredictionKeyViewModel.KeyText = currentPredictionPage.PredictionsCount > currentPredictionIndex
                    ? currentPredictionPage.Predictions[currentPredictionIndex++]
                    : string.Empty;
            }
        }
    }
}
