/*
 * Holds one prediction result as the app's IPredictionItem, either copied from an SDK prediction
 * or made from plain text.
 */
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers
{
    internal class SwiftKeyPredictionItem : IPredictionItem
    {
        /// <summary>
        /// Creates a simple prediction (used for singular or verbatim).
        /// </summary>
        /// <param name="fullPrediction"></param>
        public SwiftKeyPredictionItem(string fullPrediction)
        {
            // Verbatim items get probability 0 and only the tag verbatim; Size stays 0 while
            // Separators and TermBreaks stay null, so callers of GetSeparators or GetTermBreaks
            // must handle null.
            FullPrediction = fullPrediction;
            Probability = 0;
            Tags = new[] { "verbatim" };
        }

        public SwiftKeyPredictionItem(TouchType.TextPrediction.Prediction prediction)
        {
            FullPrediction = prediction.FullPrediction;
            Probability = prediction.Probability;
            Size = prediction.Size;
            Separators = prediction.Separators;
            Tags = prediction.Tags;
            TermBreaks = prediction.TermBreaks;
        }

        public string FullPrediction {get; private set;}
        public double Probability {get; private set;}
        public uint Size { get; private set;}

        /// <summary>
        /// The getters return the stored array references, so a caller changing an element changes
        /// this item.
        /// </summary>
        private string[] Separators{get; set;}
        private string[] Tags{get; set;}
        private uint[] TermBreaks{get; set;}
        
        public string[] GetSeparators()
        {
            return Separators;
        }

        public string[] GetTags()
        {
            return Tags;
        }

        public uint[] GetTermBreaks()
        {
            return TermBreaks;
        }
    }
}
