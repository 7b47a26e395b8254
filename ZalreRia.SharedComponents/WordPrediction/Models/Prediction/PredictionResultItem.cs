namespace ZalreRia.SharedComponents.WordPrediction.Models.Prediction
{
    /// <summary>
    /// How to write a chosen prediction: remove this many characters before the caret, then write
    /// the text.
    /// </summary>
    public class PredictionResultItem
    {
        public PredictionResultItem(int numberOfCharactersToRemove, string textToWrite)
        {
            NumberOfCharactersToRemove = numberOfCharactersToRemove;
            TextToWrite = textToWrite;
        }

        public int NumberOfCharactersToRemove { get; private set; }

        public string TextToWrite { get; private set; }
    }
}
