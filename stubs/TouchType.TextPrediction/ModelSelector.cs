// Stands in for TouchType.TextPrediction.ModelSelector of the SwiftKey SDK.
using System.Collections.Generic;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Picks models by their tags.
    /// </summary>
    public delegate bool ModelSelector(IEnumerable<string> tags);
}
