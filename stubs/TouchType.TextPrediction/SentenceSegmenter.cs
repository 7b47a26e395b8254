// Stands in for TouchType.TextPrediction.SentenceSegmenter of the SwiftKey SDK.
using System.Linq;

namespace TouchType.TextPrediction
{
    public sealed class SentenceSegmenter
    {
        internal const string SentenceEnds = ".!?";

        internal SentenceSegmenter()
        {
        }

        /// <summary>
        /// True when nothing precedes or the last term ends a sentence.
        /// </summary>
        public bool IsSentenceInitial(Sequence context)
        {
            var last = context == null ? null : context.Terms.LastOrDefault();
            return last == null || (last.Length == 1 && SentenceEnds.IndexOf(last[0]) >= 0);
        }
    }
}
