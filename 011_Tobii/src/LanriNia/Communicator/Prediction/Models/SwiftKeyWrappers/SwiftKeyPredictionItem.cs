/*
 * Wraps a prediction in the shared prediction-item interface, either by copying every field from
 * an engine prediction or by building one from a bare string. Separators, tags and term breaks are
 * private and can be reached only through the getter methods.
 */
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers
{
    internal class SwiftKeyPredictionItem : IPredictionItem
    {
        public SwiftKeyPredictionItem(TouchType.TextPrediction.Prediction prediction)
        {
            FullPrediction = prediction.FullPrediction;
            Probability = prediction.Probability;
            Size = prediction.Size;
            Separators = prediction.Separators;
            Tags = prediction.Tags;
            TermBreaks = prediction.TermBreaks;
        }

        /// <summary>
        /// Builds a verbatim item with probability 0 and a single "verbatim" tag, while size stays
        /// 0 and separators and term breaks stay null.
        /// </summary>
        public SwiftKeyPredictionItem(string fullPrediction)
        {
            FullPrediction = fullPrediction;
            Probability = 0.0;
            Tags = new[] {"verbatim"};
        }

        public string FullPrediction { get; private set; }

        public double Probability { get; private set; }

        public uint Size { get; private set; }

        private string[] Separators { get; set; }

        private string[] Tags { get; set; }

        private uint[] TermBreaks { get; set; }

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
