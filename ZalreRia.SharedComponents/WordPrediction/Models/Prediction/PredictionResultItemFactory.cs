using System;

namespace ZalreRia.SharedComponents.WordPrediction.Models.Prediction
{
    public static class PredictionResultItemFactory
    {
        /// <summary>
        /// The prediction replaces the word being typed at the end of the context: the letters that
        /// already match it stay, the rest of the word is removed and the rest of the prediction is
        /// written. E.g. "I am hel" and "hello" give 0 and "lo"; "I am hel" and "Hello" give 3 and
        /// "Hello".
        /// </summary>
        public static PredictionResultItem CreatePredictionResultItem(string context, string prediction)
        {
            context = context ?? string.Empty;
            prediction = prediction ?? string.Empty;
            var wordStart = context.Length;
            while (wordStart > 0 && (char.IsLetterOrDigit(context[wordStart - 1]) || context[wordStart - 1] == '\''))
            {
                wordStart--;
            }

            var currentWord = context.Substring(wordStart);
            var matching = 0;
            while (matching < Math.Min(currentWord.Length, prediction.Length) && currentWord[matching] == prediction[matching])
            {
                matching++;
            }

            return new PredictionResultItem(currentWord.Length - matching, prediction.Substring(matching));
        }
    }
}
