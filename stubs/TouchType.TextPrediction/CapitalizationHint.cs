// Stands in for TouchType.TextPrediction.CapitalizationHint of the SwiftKey SDK (both spellings the callers use).
namespace TouchType.TextPrediction
{
    public enum CapitalizationHint
    {
        /// <summary>Words keep the case they were learned in.</summary>
        NONE,
        /// <summary>The first letter of each prediction is upper case.</summary>
        FIRST,
        NoIdea = NONE,
        Text = NONE,
        InitialUpperCase = FIRST
    }
}
