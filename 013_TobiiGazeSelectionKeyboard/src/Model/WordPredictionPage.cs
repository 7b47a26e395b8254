/*
 * Holds one page of word predictions. The constructor that takes predictions copies them into a
 * new list, so later changes to the source do not reach the page.
 */
namespace Tobii.GazeSelection.Keyboard.Model
{
    using System.Collections.Generic;

    public class WordPredictionPage
    {
        public WordPredictionPage()
        {
            Predictions = new List<string>();
        }

        public WordPredictionPage(IEnumerable<string> predictions)
        {
            Predictions = new List<string>(predictions);
        }

        public List<string> Predictions { get; private set; }

        public int PredictionsCount
        {
            get { return this.Predictions.Count; }
        }
    }
}
