// Stands in for TouchType.TextPrediction.Prediction of the SwiftKey SDK.
namespace TouchType.TextPrediction
{
    public sealed class Prediction
    {
        internal Prediction(string fullPrediction, double probability, string[] tags)
        {
            FullPrediction = fullPrediction;
            Probability = probability;
            Size = 1;
            Separators = new string[0];
            Tags = tags;
            TermBreaks = new[] { (uint)fullPrediction.Length };
        }

        public string FullPrediction { get; private set; }

        public double Probability { get; private set; }

        /// <summary>
        /// The number of terms; a prediction here is one word.
        /// </summary>
        public uint Size { get; private set; }

        public string[] Separators { get; private set; }

        public string[] Tags { get; private set; }

        public uint[] TermBreaks { get; private set; }
    }
}
