// Stands in for TouchType.TextPrediction.VerbatimMode of the SwiftKey SDK (both spellings the callers use).
namespace TouchType.TextPrediction
{
    public enum VerbatimMode
    {
        /// <summary>The typed word is offered only when nothing completes it.</summary>
        DYNAMIC,
        /// <summary>The typed word is always offered, first.</summary>
        UNIGRAM,
        VerbatimText = DYNAMIC,
        ADD = UNIGRAM
    }
}
